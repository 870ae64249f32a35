/*
 * Drives game time from one scene object: every unpaused frame it raises onFarmeUpdate with the
 * scaled frame time, then four interval events at 1 second, 0.2, 5 and 60 seconds. Timer and
 * EventManager subscribe to these static events, so setting IsPauseTime halts them together, and
 * disabling this object drops every subscriber.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimeManager : SingletonMonoBehaviour<TimeManager>
{
    const float timeHightDelta = 0.2f;
    const float timeMidleDelta = 5f;
    const float timeSlowDelta = 60f;

    float everySecondFactor;
    float timeHightFactor;
    float timeMidleFactor;
    float timeSlowFactor;

    public bool IsPauseTime { get; set; }

    public static event Action<float> onFarmeUpdate;
    public static event Action onEverySecondUpdate;
    public static event Action onTimeHightUpdate;
    public static event Action onTimeMidleUpdate;
    public static event Action onTimeSlowUpdate;

    private void OnDisable()
    {
        // Removes all subscribers, so anything subscribed earlier has to subscribe again to keep
        // receiving ticks.
        ClearAllEvents();
    }

    public void Init()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void ClearAllEvents()
    {
        onFarmeUpdate = null;
        onEverySecondUpdate = null;
        onTimeSlowUpdate = null;
        onTimeMidleUpdate = null;
        onTimeHightUpdate = null;
    }

    void Update()
    {
        if (IsPauseTime)
            return;
        UpdateTime(Time.deltaTime);
    }

    void UpdateTime(float deltaTime)
    {
        if (onFarmeUpdate != null) onFarmeUpdate(deltaTime);

        everySecondFactor += deltaTime;
        timeHightFactor += deltaTime;
        timeMidleFactor += deltaTime;
        timeSlowFactor += deltaTime;

        // Each counter resets to 0 instead of subtracting its interval, so overshoot is lost: with
        // 0.3-second frames the 0.2-second event fires every frame, and a long frame still fires
        // each event only once.
        if (everySecondFactor >= 1)
        {
            everySecondFactor = 0;
            if (onEverySecondUpdate != null) onEverySecondUpdate();
        }

        if (timeHightFactor >= timeHightDelta)
        {
            timeHightFactor = 0;
            if (onTimeHightUpdate != null) onTimeHightUpdate();
        }

        if (timeMidleFactor >= timeMidleDelta)
        {
            timeMidleFactor = 0;
            if (onTimeMidleUpdate != null) onTimeMidleUpdate();
        }

        if (timeSlowFactor >= timeSlowDelta)
        {
            timeSlowFactor = 0;
            if (onTimeSlowUpdate != null) onTimeSlowUpdate();
        }
    }
}
