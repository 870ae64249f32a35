/*
 * Counts a duration in TimeManager's frame time, subscribing to onFarmeUpdate while counting and
 * unsubscribing when stopped, so it pauses whenever TimeManager does. Each tick reports remaining
 * and total time to onUpdate; on reaching the duration it stops or restarts if looped, then calls
 * onComplete. The constructor starts it at once.
 */
using System;
using UnityEngine;
public class Timer
{
    Action onComplete;
    Action<float, float> onUpdate;

    bool isCounting;
    bool isLooped;
    float passedTime;
    float totalTime;

    public Timer(float duration, Action onComplete, Action<float, float> onUpdate = null, bool isLooped = false)
    {
        totalTime = duration;
        this.onComplete = onComplete;
        this.onUpdate = onUpdate;
        this.isLooped = isLooped;
        Restart();
    }

    public bool IsCounting { get { return isCounting; } }
    public bool IsLooped { get { return isLooped; } }
    public float TotalTime { get { return totalTime; } }
    public float PassedTime { get { return passedTime; } }
    public float RemainedTime { get { return totalTime - passedTime; } }
    public float Progress { get { return passedTime / totalTime; } }

    void Update(float deltaTime)
    {
        if (!isCounting)
            return;

        passedTime += deltaTime;

        // With a 3-second duration and 1-second ticks, the first two ticks report 2 and 1
        // remaining, and the third clamps to 3, stops and completes without an onUpdate call.
        if (passedTime >= totalTime)
        {
            passedTime = totalTime;
            // A looped timer stays subscribed: Restart zeroes the time and Start returns early
            // because it is still counting.
            if (isLooped)
                Restart();
            else
                Stop();

            if (onComplete != null)
                onComplete();
        }
        else
        {
            if (onUpdate != null)
                onUpdate(RemainedTime, totalTime);
        }
    }

    public void Restart()
    {
        passedTime = 0;
        Start();
    }

    public void Start()
    {
        // The guard keeps Update from being subscribed twice, which would count each frame double.
        if (isCounting)
            return;

        isCounting = true;
        TimeManager.onFarmeUpdate += Update;
    }

    public void Stop()
    {
        if (!isCounting)
            return;

        isCounting = false;
        TimeManager.onFarmeUpdate -= Update;
    }

    /// <summary>
    /// Only sets the elapsed time; completion fires on the next tick, and only if the timer is
    /// counting.
    /// </summary>
    public void Fire()
    {
        passedTime = totalTime;
    }

    public void ChangeDuration(float time)
    {
        // Changes the duration without touching elapsed time, floored at 0: a 5-second timer
        // changed by -7 gets 0 and completes on its next tick.
        totalTime = Mathf.Max(0, totalTime + time);
    }
}
