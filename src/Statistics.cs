/*
 * Gives each lifetime counter its own fixed ObscuredPrefs key with a statistics_ prefix, so values
 * outlive restarts with no load or save step, and every get or set goes straight to storage.
 * Nineteen properties are counters and one, IsSyncHighestStage, is a flag. The getters pass no
 * default, so a key never written reads as the library's default. Nothing is cached or locked:
 * raising a counter is a read then a write, e.g. KilledBoss = KilledBoss + 1.
 */
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Lifetime counters of the player, stored like User: each property reads and writes ObscuredPrefs
/// directly. Achievements and the saved Progress read them.
/// </summary>
public static class Statistics
{
    /// <summary>
    /// The key string, not the property name, identifies the stored value, so changing a key leaves
    /// the old value unread. Double, matching Progress.statistic.collectedGold.
    /// </summary>
    public static double CollectedGold
    {
        get { return ObscuredPrefs.GetDouble("statistics_collected_gold"); }
        set { ObscuredPrefs.SetDouble("statistics_collected_gold", value); }
    }

    /// <summary>
    /// The setter stores any value it is given, lower ones too, so keeping the highest is up to
    /// whoever writes it.
    /// </summary>
    public static double HighestSupportersDamage
    {
        get { return ObscuredPrefs.GetDouble("statistics_highest_supporters_damage"); }
        set { ObscuredPrefs.SetDouble("statistics_highest_supporters_damage", value); }
    }

    /// <summary>
    /// Long, as crystals and fragments are long in Progress.
    /// </summary>
    public static long CollectedCrystals
    {
        get { return ObscuredPrefs.GetLong("statistics_collected_crystals"); }
        set { ObscuredPrefs.SetLong("statistics_collected_crystals", value); }
    }

    public static long CollectedFragments
    {
        get { return ObscuredPrefs.GetLong("statistics_collected_fragments"); }
        set { ObscuredPrefs.SetLong("statistics_collected_fragments", value); }
    }

    /// <summary>
    /// Like HighestSupportersDamage, stored as given with no maximum check.
    /// </summary>
    public static int HighestStage
    {
        get { return ObscuredPrefs.GetInt("statistics_highest_stage"); }
        set { ObscuredPrefs.SetInt("statistics_highest_stage", value); }
    }

    /// <summary>
    /// The only flag here, and the only property with no field in Progress.Statistics, so it stays
    /// in ObscuredPrefs and is not part of the saved progress.
    /// </summary>
    public static bool IsSyncHighestStage
    {
        get { return ObscuredPrefs.GetBool("statistics_is_sync_highest_stage"); }
        set { ObscuredPrefs.SetBool("statistics_is_sync_highest_stage", value); }
    }

    public static int TimeTravelCount
    {
        get { return ObscuredPrefs.GetInt("statistics_time_travel_count"); }
        set { ObscuredPrefs.SetInt("statistics_time_travel_count", value); }
    }

    public static int TapAllTimes
    {
        get { return ObscuredPrefs.GetInt("statistics_tap_all_times"); }
        set { ObscuredPrefs.SetInt("statistics_tap_all_times", value); }
    }

    public static int KilledEnemy
    {
        get { return ObscuredPrefs.GetInt("statistics_killed_enemy"); }
        set { ObscuredPrefs.SetInt("statistics_killed_enemy", value); }
    }

    public static int KilledBoss
    {
        get { return ObscuredPrefs.GetInt("statistics_killed_boss"); }
        set { ObscuredPrefs.SetInt("statistics_killed_boss", value); }
    }

    public static int KilledChest
    {
        get { return ObscuredPrefs.GetInt("statistics_killed_chest"); }
        set { ObscuredPrefs.SetInt("statistics_killed_chest", value); }
    }

    public static int LevelUpSupporters
    {
        get { return ObscuredPrefs.GetInt("statistics_level_up_supporters"); }
        set { ObscuredPrefs.SetInt("statistics_level_up_supporters", value); }
    }

    public static int CriticalHit
    {
        get { return ObscuredPrefs.GetInt("statistics_critical_hit"); }
        set { ObscuredPrefs.SetInt("statistics_critical_hit", value); }
    }

    public static int WeakPointHit
    {
        get { return ObscuredPrefs.GetInt("statistics_weak_point_hit"); }
        set { ObscuredPrefs.SetInt("statistics_weak_point_hit", value); }
    }

    public static int UsedSkills
    {
        get { return ObscuredPrefs.GetInt("statistics_used_skills"); }
        set { ObscuredPrefs.SetInt("statistics_used_skills", value); }
    }

    public static int RecoveredSupporters
    {
        get { return ObscuredPrefs.GetInt("statistics_recovered_supporters"); }
        set { ObscuredPrefs.SetInt("statistics_recovered_supporters", value); }
    }

    public static int OwnedArtifacts
    {
        get { return ObscuredPrefs.GetInt("statistics_owned_artifacts"); }
        set { ObscuredPrefs.SetInt("statistics_owned_artifacts", value); }
    }

    public static int SelledArtifacts
    {
        get { return ObscuredPrefs.GetInt("statistics_selled_artifacts"); }
        set { ObscuredPrefs.SetInt("statistics_selled_artifacts", value); }
    }

    public static int CollectedRobotBonus
    {
        get { return ObscuredPrefs.GetInt("statistics_collected_robot_bonus"); }
        set { ObscuredPrefs.SetInt("statistics_collected_robot_bonus", value); }
    }

    /// <summary>
    /// Each of these int counters maps one to one onto an int field of Progress.Statistics with a
    /// camelCase name.
    /// </summary>
    public static int DungeonCount
    {
        get { return ObscuredPrefs.GetInt("statistics_dungeon_count"); }
        set { ObscuredPrefs.SetInt("statistics_dungeon_count", value); }
    }
}
