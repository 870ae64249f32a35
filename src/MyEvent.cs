/*
 * Client record of a server event: id, type, membership, status and start and end times, filled
 * from a response or passed in directly. Score and the sync flag are stored in ObscuredPrefs per
 * event id, so they survive restarts and stay separate between events. After construction,
 * membership and status change only through Join and SetStatus.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class MyEvent
{
    public int Id { get; private set; } 
    public E_EventType EventType { get; private set; }
    public bool IsMemeber { get; private set; }
    public E_EventStatus EventStatus { get; private set; }
    public DateTime StartTime { get; private set; }
    public DateTime EndTime { get; private set; }
    /// <summary>
    /// Reads 0 for an event with no stored score.
    /// </summary>
    public int Score
    {
        get
        {
            return ObscuredPrefs.GetInt("event_score_" + Id, 0);
        }
        set
        {
            ObscuredPrefs.SetInt("event_score_" + Id, value);
        }
    }
    /// <summary>
    /// False means the local score still needs uploading; EventWindow sets it true after an upload
    /// or after adopting a higher server score.
    /// </summary>
    public bool IsSyncScore
    {
        get
        {
            return ObscuredPrefs.GetBool("is_sync_event_score_" + Id, false);
        }
        set
        {
            ObscuredPrefs.SetBool("is_sync_event_score_" + Id, value);
        }
    }

    /// <summary>
    /// The times go through DateTime.Parse with the invariant culture, and a bad string throws here.
    /// </summary>
    public MyEvent(Response.Event value) : this(value.event_id, value.event_type, value.is_member, value.status, DateTime.Parse(value.start_time, System.Globalization.CultureInfo.InvariantCulture), DateTime.Parse(value.end_time, System.Globalization.CultureInfo.InvariantCulture)) { }
    public MyEvent(int id, E_EventType eventType, bool isMemeber, E_EventStatus eventStatus, DateTime startTime, DateTime endTime)
    {
        Id = id;
        EventType = eventType;
        IsMemeber = isMemeber;
        EventStatus = eventStatus;
        StartTime = startTime;
        EndTime = endTime;
    }

    /// <summary>
    /// Only sets the local flag; this class makes no server call.
    /// </summary>
    public void Join()
    {
        IsMemeber = true;
    }

    public void SetStatus(E_EventStatus eventStatus)
    {
        EventStatus = eventStatus;
    }
}
