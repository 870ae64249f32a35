/*
 * Tracks tiered achievements. Each Achievement asset holds its per-level thresholds in conditions
 * and stores its reached Level and claimed RewardLevel in ObscuredPrefs, keyed by id, while
 * Progress lives only in memory. AchievementManager.Init loads seventeen Statistics counters into
 * array slots 0 to 16 through SetProgress. SetProgress stores the value, promotes the achievement
 * through as many levels as the value clears, and then raises onAchievementUpdate once. Each level
 * gained raises onAchievementComplete before the next level is checked.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement", menuName = "ScriptableObject/Achievement", order = 1)]
public class Achievement : ScriptableObject
{
    public int id;
    /// <summary>
    /// conditions[k] is the progress needed to go from level k to k+1, so it needs at least
    /// achievementMaxLevel entries. For example, with {10, 100, 1000}, max 3 and progress 150, the
    /// level goes 0 to 1 to 2 and stops because 150 &lt; 1000.
    /// </summary>
    public double[] conditions;

    /// <summary>
    /// Stored under a key built from id, so two assets with the same id share one level.
    /// </summary>
    public int Level
    {
        get
        {
            return ObscuredPrefs.GetInt("achievement_level_" + id);
        }
        set
        {
            ObscuredPrefs.SetInt("achievement_level_" + id, value);
        }
    }
    public int RewardLevel
    {
        get
        {
            return ObscuredPrefs.GetInt("achievement_reward_level_" + id);
        }
        set
        {
            ObscuredPrefs.SetInt("achievement_reward_level_" + id, value);
        }
    }

    /// <summary>
    /// Not stored; Init rebuilds it from Statistics.
    /// </summary>
    public double Progress { get; set; }

    /// <summary>
    /// True while levels reached exceed levels claimed; for example, Level 3 with RewardLevel 1
    /// leaves rewards to claim.
    /// </summary>
    public bool IsReward()
    {
        return RewardLevel < Level;
    }
}

public class AchievementManager : MonoBehaviour
{
    public static event Action<int> onAchievementUpdate;
    public static event Action<int> onAchievementComplete;

    [SerializeField]
    private Achievement[] achievements;

    public Achievement[] Achievements { get { return achievements; } }

    /// <summary>
    /// The first argument is the array slot, not Achievement.id, so the serialized array order must
    /// follow this mapping and hold at least 17 entries.
    /// </summary>
    public void Init()
    {
        SetProgress(0, Statistics.KilledEnemy);
        SetProgress(1, Statistics.CollectedGold);
        SetProgress(2, Statistics.HighestStage);
        SetProgress(3, Statistics.CollectedFragments);
        SetProgress(4, Statistics.OwnedArtifacts);
        SetProgress(5, Statistics.SelledArtifacts);
        SetProgress(6, Statistics.HighestSupportersDamage);
        SetProgress(7, Statistics.KilledBoss);
        SetProgress(8, Statistics.TapAllTimes);
        SetProgress(9, Statistics.TimeTravelCount);
        SetProgress(10, Statistics.LevelUpSupporters);
        SetProgress(11, Statistics.KilledChest);
        SetProgress(12, Statistics.CollectedRobotBonus);
        SetProgress(13, Statistics.CriticalHit);
        SetProgress(14, Statistics.UsedSkills);
        SetProgress(15, Statistics.WeakPointHit);
        SetProgress(16, Statistics.RecoveredSupporters);
    }

    public void SetProgress(int id, double value)
    {
        achievements[id].Progress = value;

        VerifyProgress(id);

        if (onAchievementUpdate != null)
        {
            onAchievementUpdate(id);
        }
    }

    void VerifyProgress(int id)
    {
        Achievement achievement = achievements[id];

        // Stops at the configured maximum, which also keeps conditions from being indexed past the
        // last level.
        if (achievement.Level == SingletonScriptableObject<GameConfig>.Instance.achievementMaxLevel)
            return;

        if (achievement.Progress >= achievement.conditions[achievement.Level])
        {
            achievement.Level += 1;

            Debug.Log("On Achievement id: " + achievement.id + ", level: " + achievement.Level);

            if (onAchievementComplete != null)
            {
                onAchievementComplete(id);
            }

            // Recursion lets one large progress value climb several levels in a single call; the
            // depth is bounded by the maximum level.
            VerifyProgress(id);
        }
    }
}
