/*
 * Tracks one current event and moves its status from Wait to Start to End as UTC time passes,
 * checking once a second through TimeManager's every-second event. Status changes go through
 * SetEventStatus, which also starts or drops a random like timer for Likes events and announces
 * the new status on the static onEventStatusChanged. The Check methods combine membership, event
 * type, status and that timer to gate score and like actions, and GetEventReward maps a rank to
 * its configured reward.
 */
using System;
using UnityEngine;

public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Raised with the new status after every SetEventStatus call; because it is static,
    /// subscribers hear changes from any EventManager.
    /// </summary>
    public static Action<E_EventStatus> onEventStatusChanged;
    [SerializeField] EventReward[] eventRewards;
    /// <summary>
    /// Exists only while a Likes event is started; it has no completion callback, so its end is
    /// seen only through IsCounting in CheckDropLike.
    /// </summary>
    Timer likeTimer;

    public EventReward[] EventRewards { get { return eventRewards; } }

    public MyEvent CurrentEvent { get; private set; }

    private void OnEnable()
    {
        TimeManager.onEverySecondUpdate += OnEverySecondUpdate;
    }

    private void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= OnEverySecondUpdate;
        if (likeTimer != null)
            likeTimer.Stop();
        likeTimer = null;
    }

    void OnEverySecondUpdate()
    {
        if (CurrentEvent == null)
            return;
        // At most one transition happens per tick, so an event already past both StartTime and
        // EndTime reaches End on the second tick.
        switch (CurrentEvent.EventStatus)
        {
            case E_EventStatus.Wait:
            {
                if (CurrentEvent.StartTime < DateTime.UtcNow)
                    SetEventStatus(E_EventStatus.Start);
                break;
            }
            case E_EventStatus.Start:
            {
                if (CurrentEvent.EndTime < DateTime.UtcNow)
                    SetEventStatus(E_EventStatus.End);
                break;
            }
            case E_EventStatus.End:
            {
                break;
            }
        }
    }

    /// <summary>
    /// Accepts null to clear the event; a Likes event that arrives already started gets its like
    /// timer at once, without raising onEventStatusChanged.
    /// </summary>
    public void SetEvent(MyEvent currEvent)
    {
        CurrentEvent = currEvent;
        if (CurrentEvent != null && CurrentEvent.EventType == E_EventType.Likes && CurrentEvent.EventStatus == E_EventStatus.Start)
            StartLikeTimer();
        else
            likeTimer = null;
    }

    /// <summary>
    /// CurrentEvent must be set before this is called.
    /// </summary>
    public void SetEventStatus(E_EventStatus eventStatus)
    {
        CurrentEvent.SetStatus(eventStatus);
        if (CurrentEvent.EventType == E_EventType.Likes && CurrentEvent.EventStatus == E_EventStatus.Start)
            StartLikeTimer();
        else
            likeTimer = null;

        if (onEventStatusChanged != null) onEventStatusChanged(eventStatus);
    }

    public void StartLikeTimer()
    {
        // Random.Range with floats includes both ends, so with a min of 30 and a max of 60 the
        // timer lasts 30 to 60 seconds of unpaused TimeManager time.
        likeTimer = new Timer(UnityEngine.Random.Range((float)SingletonScriptableObject<GameConfig>.Instance.likeTimeOutMin, (float)SingletonScriptableObject<GameConfig>.Instance.likeTimeOutMax), null);
    }

    /// <summary>
    /// True once the like timer has run out: a started Likes event the player is a member of, with
    /// a timer that exists and has stopped counting.
    /// </summary>
    public bool CheckDropLike()
    {
        return CheckIsMember()
            && CurrentEvent.EventType == E_EventType.Likes
            && (likeTimer != null && !likeTimer.IsCounting);
    }

    public bool CheckIsMember()
    {
        return CurrentEvent != null
            && CurrentEvent.IsMemeber
            && CurrentEvent.EventStatus == E_EventStatus.Start;
    }

    /// <summary>
    /// Same conditions as CheckIsMember, plus the event's score must not be synced yet.
    /// </summary>
    public bool CheckSyncScore()
    {
        return CurrentEvent != null
            && CurrentEvent.IsMemeber
            && CurrentEvent.EventStatus == E_EventStatus.Start
            && !CurrentEvent.IsSyncScore;
    }

    public bool CheckSetScore(E_EventType eventType)
    {
        return CheckIsMember()
            && CurrentEvent.EventType == eventType;
    }

    /// <summary>
    /// Returns the first reward whose inclusive range holds rank, so with ranges 1 to 3 and 4 to 10
    /// a rank of 4 gets the second; overlapping ranges resolve to the earlier entry, and an
    /// uncovered rank gives null.
    /// </summary>
    public EventReward GetEventReward(int rank)
    {

        for (int i = 0; i < eventRewards.Length; i++)
        {
            if (rank >= eventRewards[i].rankMin && rank <= eventRewards[i].rankMax)
                return eventRewards[i];
        }
        return null;

    }
}
