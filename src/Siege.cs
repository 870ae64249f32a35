/*
 * Game-side siege state built from a server Response.Siege. The first constructor converts the
 * start and end times with SystemExtensions.UnixTimeToDateTime and passes them to the second. The
 * second turns a missing building, or one with an id of 0 or less, into a null Building, which
 * BuildingInfoWindow reads as no target chosen. UseAttack spends one attack and stores, in
 * ObscuredPrefs, the tick count of the moment GameConfig.siegeAttakWaitTime seconds from now. That
 * value sits under a fixed prefs key, so every Siege instance shares it and it persists across
 * sessions.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class Siege
{
    public Siege(Response.Siege value) : this(value.id, value.building, value.remains_attack, value.is_join, value.status, SystemExtensions.UnixTimeToDateTime(value.start_time), SystemExtensions.UnixTimeToDateTime(value.end_time))
    {
    }

    public Siege(int id, Response.Building building, int remainsAttack, bool is_join, E_SiegeStatus siegeStatus, DateTime startTime, DateTime endTime)
    {
        Id            = id;
        // e.g. a building with id 0 becomes null, so a non-null Building always has a positive id.
        Building = building != null && building.id > 0 ? building : null;
        RemainsAttack = remainsAttack;
        IsJoin        = is_join;
        Status        = siegeStatus;
        StartTime     = startTime;
        EndTime       = endTime;
    }
    

    public int              Id                    { get; private set; }
    public Response.Building Building             { get; private set; }
    public ObscuredInt      RemainsAttack         { get; private set; }
    public bool             IsJoin                { get; private set; }
    public E_SiegeStatus    Status                { get; set; }
    public DateTime         StartTime             { get; private  set; }
    public DateTime         EndTime               { get; private set; }
    public double           TotalClanDamage       { get; set; }


    /// <summary>
    /// Reads 0 when nothing has been stored yet; otherwise it holds DateTime ticks written by
    /// UseAttack.
    /// </summary>
    public long RollbackSiegeAttackDateTime
    {
        get { return ObscuredPrefs.GetLong("siege_attack_rollback_date_time", 0L); }
        private set { ObscuredPrefs.SetLong("siege_attack_rollback_date_time", value); }
    }


    public void UseAttack()
    {
        RemainsAttack            = RemainsAttack - 1;
        // Ticks of the current UTC time plus the configured wait; e.g. a 60-second wait stores the
        // current ticks plus 600,000,000.
        RollbackSiegeAttackDateTime = DateTime.UtcNow.AddSeconds(SingletonScriptableObject<GameConfig>.Instance.siegeAttakWaitTime).Ticks;
    }

    /// <summary>
    /// Has the same effect as assigning the public Status setter.
    /// </summary>
    public void SetStatus(E_SiegeStatus siegeStatus)
    {
        Status = siegeStatus;
    }

    public override string ToString()
    {
        // Also reads the stored rollback ticks from prefs on each call.
        return string.Format("[Siege: Id={0}, Building={1}, RemainsAttack={2}, IsJoin={3}, Status={4}, StartTime={5}, EndTime={6}, TotalClanDamage={7}, RollbackSiegeAttackDateTime={8}]", 
            Id, Building, RemainsAttack, IsJoin, Status, StartTime, EndTime, TotalClanDamage, RollbackSiegeAttackDateTime);
    }
}
