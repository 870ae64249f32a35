/*
 * Holds the save as plain public fields so a serializer can write and read the whole tree. Money,
 * modifiers and times sit at the top, with nested objects for the user, stage, hero and statistics
 * and arrays for the per-item records. Renaming a field changes its JSON key. CheckProgress is the
 * only logic; all else is data.
 */
using System;

/// <summary>
/// The save game sent to the server as JSON; the field names are the JSON keys. DataCenter fills it
/// in GetProgress and applies it in SetProgress.
/// </summary>
[Serializable]
public class Progress
{
    /// <summary>
    /// A double, as Statistics.CollectedGold and the supporter prices are, while crystals and
    /// fragments are long.
    /// </summary>
    public double gold;
    public long crystals;
    public long fragments;
    public int timeTravelPotion;
    public int eventPoint;

    public float storeDamageModifier;
    public float storeDamagePermanentModifier;
    public float storeGoldPermanentModifier;
    public int storeEnemyCountModifier;
    public float storeFragmentsPermanentModifier;

    public float robotDamageModifier;
    public bool isGuardianShield;
    public bool isShowAds;

    public long dungeonRollbackDateTime;
    public long lastDailyRewardTime;
    public int collectedDailyRewardCount;

    public User user;
    public Stage stage;
    public Hero hero;
    public Supporter[] supporters;
    public ActiveSkill[] activeSkills;
    public Achievement[] achievements;
    public Artifact[] artifacts;
    public Skin[] skins;
    public LimitedReward[] limitedRewards;
    public Statistics statistic;

    /// <summary>
    /// A progress can be applied only when it carries the user, the stage, the hero and the
    /// statistics, with a real stage and hero level; an empty reply fails.
    /// </summary>
    public bool CheckProgress()
    {
        // E.g. a reply with every object present but currentStage 0 fails, since StageManager
        // starts stages at 1; && short-circuits, so a null object fails before its fields are
        // read.
        return user != null && stage != null && hero != null && statistic != null
            && stage.currentStage >= 1 && hero.level >= 1;
    }

    [Serializable]
    public class User
    {
        public int rateApp;
        public bool isCollectStarterPack;
    }

    [Serializable]
    public class Stage
    {
        public int currentStage;
        public int currentEnemyNumber;
        public int currentLocationId;
    }

    [Serializable]
    public class Hero
    {
        public int level;
        public int headSkinId;
        public int bodySkinId;
        public int weaponSkinId;
    }

    [Serializable]
    public class Supporter
    {
        public int level;
        public int evolveCount;
        public int gainPoint;
        public long recoverDateTime;
        /// <summary>
        /// One flag per passive skill index, as SupporterData.IsOpenPassiveSkill reads them.
        /// </summary>
        public bool[] isOpenPassiveSkills;
    }

    [Serializable]
    public class ActiveSkill
    {
        public int level;
        public long rollbackDateTime;
    }

    [Serializable]
    public class Achievement
    {
        public int level;
        public int rewardLevel;
    }

    [Serializable]
    public class Artifact
    {
        public int level;
    }

    [Serializable]
    public class Skin
    {
        public bool isOpen;
    }

    [Serializable]
    public class LimitedReward
    {
        public bool isCollected;
    }

    /// <summary>
    /// Inside Progress this nested name hides the static Statistics class, as the nested Supporter
    /// hides the MonoBehaviour, so reach those with global::. Every static Statistics property but
    /// IsSyncHighestStage has a field here of the same type.
    /// </summary>
    [Serializable]
    public class Statistics
    {
        public double collectedGold;
        public long collectedCrystals;
        public long collectedFragments;
        public int highestStage;
        public double highestSupportersDamage;
        public int timeTravelCount;
        public int tapAllTimes;
        public int killedEnemy;
        public int killedBoss;
        public int killedChest;
        public int levelUpSupporters;
        public int criticalHit;
        public int weakPointHit;
        public int usedSkills;
        public int recoveredSupporters;
        public int ownedArtifacts;
        public int selledArtifacts;
        public int collectedRobotBonus;
        public int dungeonCount;
    }
}
