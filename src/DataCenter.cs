/*
 * Central singleton that stays alive across scene loads, holds the game's feature managers, and
 * keeps the player's currencies, timers and bought modifiers in ObscuredPrefs under fixed string
 * keys. Derived properties multiply manager bonuses into damage, gold, critical, boss and chest
 * factors. The Update methods push those factors into hero, supporter and active-skill data in a
 * fixed order: passive skills and skins first, then each supporter, then the supporter totals,
 * then the hero. UpdateData(E_GameMode) must run before anything that touches stageManager,
 * because it creates the stage manager for the chosen mode. GenerateEnemy, the offline and
 * time-travel bonus math, both wipes, SetProgress and GetProgress all read or write through that
 * stage manager.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake marks the object to survive scene loads and initialises several managers, so the
/// serialized manager references must already be set on the instance when it wakes.
/// </summary>
public class DataCenter : SingletonResources<DataCenter>
{
    // data center
    [SerializeField] private ArtifactManager artifactManager;
    [SerializeField] private PassiveSkillManager passiveSkillManager;
    [SerializeField] private ActiveSkillManager activeSkillManager;
    [SerializeField] private LocationManager locationManager;
    [SerializeField] private RobotEffectManager robotEffectManager;
    [SerializeField] private AchievementManager achievementManager;
    [SerializeField] private ActivityBonusManager activityBonusManager;
    [SerializeField] private DailyRewardManager dailyRewardManager;
    [SerializeField] private StoreItemManager storeItemManager;
    [SerializeField] private SkinManager skinManager;
    [SerializeField] private EventManager eventManager;
    [SerializeField] private SiegeManager siegeManager;
    [SerializeField] private LimitedRewardManager limitedRewardManager;
    [SerializeField] private BuildingManager buildingManager;
    [SerializeField] private DungeonManager dungeonManager;
    [SerializeField] private DebuffManager debuffManager;
    [SerializeField] private ClanGiftManager clanGiftManager;
    [SerializeField] private SupporterManager supporterManager;

    // change in game
    private Hero hero;
    private Robot robot;
    private Supporter[] supporters;
    private Turret turret;
    /// <summary>
    /// Replaced by a fresh instance on every UpdateData(E_GameMode) call; its concrete type and
    /// starting location depend on the game mode.
    /// </summary>
    private StageManager stageManager;
    /// <summary>
    /// Holds the hero's level, skin ids and computed damages; UpdateHero writes its damage values
    /// and SetProgress and the wipes write its level and skins.
    /// </summary>
    [SerializeField] private HeroData heroData;

    /// <summary>
    /// Sum of Damage over supporters that are both available and alive. Only
    /// UpdateTotalSupportersDamage rebuilds it, so it stays stale until that runs after a supporter
    /// changes.
    /// </summary>
    private double totalSupportersDamage;
    /// <summary>
    /// Boss-damage counterpart of totalSupportersDamage, built in the same loop from each counted
    /// supporter's BossDamage.
    /// </summary>
    private double totalSupportersBossDamage;

    /// <summary>
    /// These static values last only for the running process; unlike the ObscuredPrefs-backed
    /// properties below, nothing here persists them.
    /// </summary>
    public static bool IsRateAppShowed { get; set; }
    public static bool IsCheckOfflineBonus { get; set; }
    public static double OfflineBonusGold { get; set; }

    #region getter
    public ArtifactManager ArtifactManager
    {
        get { return artifactManager; }
    }

    public PassiveSkillManager PassiveSkillManager
    {
        get { return passiveSkillManager; }
    }

    public ActiveSkillManager ActiveSkillManager
    {
        get { return activeSkillManager; }
    }

    public LocationManager LocationManager
    {
        get { return locationManager; }
    }

    public StageManager StageManager
    {
        get { return stageManager; }
    }

    public RobotEffectManager RobotEffectManager
    {
        get { return robotEffectManager; }
    }

    public AchievementManager AchievementManager
    {
        get { return achievementManager; }
    }

    public ActivityBonusManager ActivityBonusManager
    {
        get { return activityBonusManager; }
    }

    public DailyRewardManager DailyRewardManager
    {
        get { return dailyRewardManager; }
    }

    public StoreItemManager StoreItemManager
    {
        get { return storeItemManager; }
    }

    public SkinManager SkinManager
    {
        get { return skinManager; }
    }

    public EventManager EventManager
    {
        get { return eventManager; }
    }

    public SiegeManager SiegeManager
    {
        get { return siegeManager; }
    }

    public LimitedRewardManager LimitedRewardManager
    {
        get { return limitedRewardManager; }
    }

    public BuildingManager BuildingManager
    {
        get { return buildingManager; }
    }

    public DungeonManager DungeonManager
    {
        get { return dungeonManager; }
    }

    public DebuffManager DebuffManager
    {
        get { return debuffManager; }
    }

    public ClanGiftManager ClanGiftManager
    {
        get { return clanGiftManager; }
    }

    public SupporterManager SupporterManager
    {
        get { return supporterManager; }
    }

    public HeroData HeroData
    {
        get { return heroData; }
    }

    /// <summary>
    /// Each get parses the stored JSON again and returns a new Progress object, so changing the
    /// returned object does nothing until it is assigned back through the setter.
    /// </summary>
    public Progress Progress
    {
        get { return JsonUtility.FromJson<Progress>(ObscuredPrefs.GetString("progress", null)); }
        set { ObscuredPrefs.SetString("progress", JsonUtility.ToJson(value)); }
    }

    public double Gold
    {
        get { return ObscuredPrefs.GetDouble("gold"); }
        // Rounds up before storing, so 10.2 gold is saved as 11 and the stored value is always a
        // whole number.
        set { ObscuredPrefs.SetDouble("gold", Math.Ceiling(value)); }
    }

    /// <summary>
    /// GetProgress adds this to Gold when it builds a snapshot, and WipeTimeTravel clears it
    /// together with Gold.
    /// </summary>
    public double CachedGold
    {
        get { return ObscuredPrefs.GetDouble("cached_gold"); }
        set { ObscuredPrefs.SetDouble("cached_gold", value); }
    }

    public long Crystals
    {
        get { return ObscuredPrefs.GetLong("crystals"); }
        set { ObscuredPrefs.SetLong("crystals", value); }
    }

    /// <summary>
    /// GetProgress adds this to Crystals; WipeAll zeroes both.
    /// </summary>
    public long CachedCrystals
    {
        get { return ObscuredPrefs.GetLong("cached_crystals"); }
        set { ObscuredPrefs.SetLong("cached_crystals", value); }
    }

    public long Fragments
    {
        get { return ObscuredPrefs.GetLong("fragments"); }
        set { ObscuredPrefs.SetLong("fragments", value); }
    }

    /// <summary>
    /// GetProgress adds this to Fragments; WipeAll zeroes both.
    /// </summary>
    public long CachedFragments
    {
        get { return ObscuredPrefs.GetLong("cached_fragments"); }
        set { ObscuredPrefs.SetLong("cached_fragments", value); }
    }

    public int TimeTravelPotion
    {
        get { return ObscuredPrefs.GetInt("time_travel_potion"); }
        set { ObscuredPrefs.SetInt("time_travel_potion", value); }
    }

    public int EventPoint
    {
        get { return ObscuredPrefs.GetInt("event_point"); }
        set { ObscuredPrefs.SetInt("event_point", value); }
    }

    public int CachedGainPoint
    {
        get { return ObscuredPrefs.GetInt("cached_gain_point"); }
        set { ObscuredPrefs.SetInt("cached_gain_point", value); }
    }

    public int CachedLikes
    {
        get { return ObscuredPrefs.GetInt("cached_likes"); }
        set { ObscuredPrefs.SetInt("cached_likes", value); }
    }

    public long LastActivityBonusTime
    {
        get { return ObscuredPrefs.GetLong("last_activity_bonus_time"); }
        set { ObscuredPrefs.SetLong("last_activity_bonus_time", value); }
    }

    public float InGameTodayTime
    {
        get { return ObscuredPrefs.GetFloat("in_game_today_time"); }
        set { ObscuredPrefs.SetFloat("in_game_today_time", value); }
    }

    public int CollectActiveBonusCount
    {
        get { return ObscuredPrefs.GetInt("collect_active_bonus_count"); }
        set { ObscuredPrefs.SetInt("collect_active_bonus_count", value); }
    }

    public long LastDailyRewardTime
    {
        get { return ObscuredPrefs.GetLong("last_daily_reward_time"); }
        set { ObscuredPrefs.SetLong("last_daily_reward_time", value); }
    }

    public int CollectDailyRewardCount
    {
        get { return ObscuredPrefs.GetInt("collect_daily_reward_count"); }
        set { ObscuredPrefs.SetInt("collect_daily_reward_count", value); }
    }

    /// <summary>
    /// Stored as DateTime.UtcNow ticks. GetOfflineTimeSeconds measures elapsed time from it, and
    /// WipeTimeTravel sets it to the current time.
    /// </summary>
    public long OfflineTime
    {
        get { return ObscuredPrefs.GetLong("offline_time"); }
        set { ObscuredPrefs.SetLong("offline_time", value); }
    }

    public bool IsTimeTravelling
    {
        get { return ObscuredPrefs.GetBool("is_time_travelling"); }
        set { ObscuredPrefs.SetBool("is_time_travelling", value); }
    }

    public long TimeTravelBonus
    {
        get { return ObscuredPrefs.GetLong("time_travel_bonus"); }
        set { ObscuredPrefs.SetLong("time_travel_bonus", value); }
    }

    /// <summary>
    /// The store and robot multipliers default to 1 when the key is missing, so an unset value
    /// leaves the damage, gold and fragment products unchanged.
    /// </summary>
    public float StoreDamageModifier
    {
        get { return ObscuredPrefs.GetFloat("store_damage_modifier", 1f); }
        set { ObscuredPrefs.SetFloat("store_damage_modifier", value); }
    }

    public float StoreDamagePermanentModifier
    {
        get { return ObscuredPrefs.GetFloat("store_damage_permanent_modifier", 1f); }
        set { ObscuredPrefs.SetFloat("store_damage_permanent_modifier", value); }
    }

    public float StoreGoldPermanentModifier
    {
        get { return ObscuredPrefs.GetFloat("store_gold_permanent_modifier", 1f); }
        set { ObscuredPrefs.SetFloat("store_gold_permanent_modifier", value); }
    }

    /// <summary>
    /// Defaults to 0 and is added, not multiplied, in StageEnemyModifier.
    /// </summary>
    public int StoreEnemyCountModifier
    {
        get { return ObscuredPrefs.GetInt("store_enemy_count_modifier"); }
        set { ObscuredPrefs.SetInt("store_enemy_count_modifier", value); }
    }

    public float StoreFragmentsPermanentModifier
    {
        get { return ObscuredPrefs.GetFloat("store_fragments_count_modifier", 1f); }
        set { ObscuredPrefs.SetFloat("store_fragments_count_modifier", value); }
    }

    /// <summary>
    /// GetRandomRobotEffect stops offering effect id 5 once this rises above 5.
    /// </summary>
    public float RobotDamageModifier
    {
        get { return ObscuredPrefs.GetFloat("robot_damage_modifier", 1f); }
        set { ObscuredPrefs.SetFloat("robot_damage_modifier", value); }
    }

    public bool IsGuardianShield
    {
        get { return ObscuredPrefs.GetBool("is_guardian_shield"); }
        set { ObscuredPrefs.SetBool("is_guardian_shield", value); }
    }

    /// <summary>
    /// Set by GenerateEnemy. The boss check in CurrentSupportsDamage and CurrentHeroDamage reads
    /// its EnemyType.
    /// </summary>
    public Enemy CurrentEnemy { get; set; }
    /// <summary>
    /// These two flags gate the boss in GenerateEnemy; UpdateData(E_GameMode) and boss generation
    /// both reset them to false.
    /// </summary>
    public bool IsPauseBoss { get; set; }
    public bool IsFailBoss { get; set; }
    /// <summary>
    /// Decremented once for each normal enemy generated; a failed boss returns only when this has
    /// reached zero or below.
    /// </summary>
    public int FailEnemyCount { get; set; }
    public DeadData SupporterDeadData { get; set; }

    public E_GameMode GameMode { get; set; }

    public double CurrentSupportsDamage
    {
        get
        {
            // Picks the boss total when the current enemy is a boss and the normal total
            // otherwise, including when there is no enemy yet.
            return CurrentEnemy != null && CurrentEnemy.EnemyType == E_EnemyType.Boss ? totalSupportersBossDamage : totalSupportersDamage;
        }
    }

    public double CurrentHeroDamage
    {
        get
        {
            // Same choice as CurrentSupportsDamage, applied to the hero's precomputed damage
            // values.
            return CurrentEnemy != null && CurrentEnemy.EnemyType == E_EnemyType.Boss ? heroData.BossDamage : heroData.Damage;
        }
    }

    public float AllDamageModifier
    {
        get
        {
            // Pure product of factors. With every manager modifier at 0 and the store and robot
            // values at their default of 1 the result is 1; a 0.5 artifact bonus alone makes it
            // 1.5.
            return RobotDamageModifier * StoreDamageModifier * StoreDamagePermanentModifier * (1f + (float)artifactManager.TotalDamageModifier) * (1f + (float)passiveSkillManager.AllDamageModifier) * (1f + (float)skinManager.AllDamageModifier) * (1f + (float)buildingManager.TotalDamageModifier);
        }
    }

    public float TapDamageModifier
    {
        get
        {
            // Multiplies four "1 + bonus" terms. Passive 0.2 and artifact 0.1, with the rest at 0,
            // give 1.2 × 1.1 = 1.32.
            return (1f + (float)passiveSkillManager.TapDamageModifier) * (1f + (float)artifactManager.TapDamageModifier) * (1f + (float)activeSkillManager.TapDamageModifier) * (1f + (float)skinManager.TapDamageModifier);
        }
    }

    public float EventTapDamageModifier
    {
        get
        {
            // Leaves out passive skills, active skills, the store multipliers and the robot
            // multiplier, and combines only the artifact, skin and building bonuses.
            return (1f + (float)artifactManager.TotalDamageModifier) * (1f + (float)artifactManager.TapDamageModifier) * (1f + (float)skinManager.AllDamageModifier) * (1f + (float)skinManager.TapDamageModifier) * (1f + (float)buildingManager.TotalDamageModifier);
        }
    }

    public float WeakPointDamageModifier
    {
        get
        {
            // The GameConfig base value scaled by the passive, artifact and active weak-point
            // bonuses.
            return SingletonScriptableObject<GameConfig>.Instance.baseWeakPointDamageModifier * (1f + (float)passiveSkillManager.WeakPointDamageModifier) * (1f + (float)artifactManager.WeakPointDamageModifier) * (1f + (float)activeSkillManager.WeakPointDamageModifier);
        }
    }

    public float CriticalChance
    {
        get
        {
            // The bonuses are added, not multiplied, then capped. A base of 0.05 plus 0.1 passive
            // and 0.02 artifact gives 0.17, unless maxCriticalChance is lower.
            return Math.Min(SingletonScriptableObject<GameConfig>.Instance.maxCriticalChance, SingletonScriptableObject<GameConfig>.Instance.baseCriticalChance + (float)passiveSkillManager.CriticalChanceModifier + (float)artifactManager.CriticalChanceModifier + (float)buildingManager.CriticalChanceModifier);
        }
    }

    public float CriticalDamageModifier
    {
        get
        {
            // The passive bonus is added to the base before the other multipliers apply, and the
            // debuff scales the result down. A debuff of 0.2 leaves 80%.
            return (SingletonScriptableObject<GameConfig>.Instance.baseCriticalDamageModifier + (float)passiveSkillManager.CriticalDamageModifier) * (1f + (float)artifactManager.CriticalDamageModifier) * (1f + (float)skinManager.CriticalDamageModifier) * (1f + (float)buildingManager.CriticalDamageModifier) * (1f - (float)debuffManager.CriticalDamageModifier);
        }
    }

    public float GoldModifier
    {
        get
        {
            // Shared base for BossGoldModifier and ChestGoldModifier, so changes here flow into
            // both.
            return (1f + (float)passiveSkillManager.GoldModifier) * (1f + (float)artifactManager.GoldModifier) * (1f + (float)skinManager.GoldModifier) * (1f + (float)buildingManager.GoldModifier) * StoreGoldPermanentModifier * (1f - (float)debuffManager.GoldModifier);
        }
    }

    public float FragmentModifier
    {
        get
        {
            // Also scales the time-travel bonus through GetTimeTravelBonus.
            return (1f + (float)buildingManager.FragmentModifier) * StoreFragmentsPermanentModifier;
        }
    }

    public float BossGoldModifier
    {
        get
        {
            // GoldModifier with the artifact and skin boss-gold bonuses stacked on top.
            return GoldModifier * (1f + (float)artifactManager.BossGoldModifier) * (1f + (float)skinManager.BossGoldModifier);
        }
    }

    public float BossLifeModifier
    {
        get
        {
            // GenerateEnemy multiplies boss HP by this value.
            return (1f + (float)artifactManager.BossLifeModifier) * (1f + (float)buildingManager.BossLifeModifier);
        }
    }

    public float BossTime
    {
        get
        {
            // Base boss time stretched by the artifact bonus: a 0.25 bonus turns 30 into 37.5.
            return SingletonScriptableObject<GameConfig>.Instance.baseBossTime * (1f + (float)artifactManager.BossTimeModifier);
        }
    }

    public float ChestChance
    {
        get
        {
            // Read by IsChestRandom and passed to GameConfig's total-stage-gold calculation.
            return SingletonScriptableObject<GameConfig>.Instance.baseChestChance * (1f + (float)artifactManager.ChestChanceModifier);
        }
    }

    public float ChestGoldModifier
    {
        get
        {
            // GoldModifier times the passive, artifact and skin chest-gold bonuses.
            return GoldModifier * (1f + (float)passiveSkillManager.ChestGoldModifier) * (1f + (float)artifactManager.ChestGoldModifier) * (1f + (float)skinManager.ChestGoldModifier);
        }
    }

    public int StageEnemyModifier
    {
        get
        {
            // Truncates the artifact value toward zero, so 2.7 counts as 2 before the store count
            // is added.
            return (int)(float)artifactManager.StageEnemyModifier + StoreEnemyCountModifier;
        }
    }

    public float RobotFrequency
    {
        get
        {
            // Divides, so a larger artifact bonus means a smaller value: a base of 60 with a 0.5
            // bonus gives 40.
            return SingletonScriptableObject<GameConfig>.Instance.robotFrequency / (1f + (float)artifactManager.RobotFrequencyModifier);
        }
    }

    public float CriticalDamageModifierRandom
    {
        get
        {
            // Rolled again on every read. It returns the full critical multiplier on a hit and 1
            // otherwise.
            return UnityEngine.Random.value <= CriticalChance ? CriticalDamageModifier : 1f;
        }
    }

    private bool IsGoldBonusRandom
    {
        get
        {
            // Strict comparison against the artifact chance plus the base chance, so a combined
            // chance of 0 never triggers.
            return UnityEngine.Random.value < (float)artifactManager.BonusGoldChanceModifier + SingletonScriptableObject<GameConfig>.Instance.baseBonusGoldChance;
        }
    }

    private bool IsChestRandom
    {
        get
        {
            // Chests are never rolled in dungeon or siege mode.
            if (GameMode == E_GameMode.Dungeon || GameMode == E_GameMode.Siege)
            {
                return false;
            }

            return UnityEngine.Random.value <= ChestChance;
        }
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();
        // Keeps this object, its managers and the cached totals across scene changes.
        DontDestroyOnLoad(gameObject);

        Init();
    }

    private void Init()
    {
        artifactManager.Init();
        skinManager.Init();
        passiveSkillManager.Init();
        activeSkillManager.Init();
        achievementManager.Init();
    }

    /// <summary>
    /// Prepares a mode by resetting the boss flags, creating the matching stage manager, and then
    /// recomputing all derived data. Call it before GenerateEnemy, the wipes or SetProgress,
    /// because they dereference stageManager.
    /// </summary>
    public void UpdateData(E_GameMode gameMode)
    {
        GameMode = gameMode;
        IsPauseBoss = false;
        IsFailBoss = false;

        switch (gameMode)
        {
            case E_GameMode.Normal:
                // Only normal mode refreshes artifact data here; dungeon and siege take their
                // location from their own managers instead.
                artifactManager.UpdateData();
                stageManager = new StageManager();
                break;

            case E_GameMode.Dungeon:
                stageManager = new DungeonStageManager();
                stageManager.CurrentLocationId = dungeonManager.CurrentDungeon.locationId;
                break;

            case E_GameMode.Siege:
                stageManager = new BuildingStageManager();
                stageManager.CurrentLocationId = siegeManager.GetLocationId();
                break;
        }

        // Supporter data must be current before passive skills are rebuilt, since
        // UpdatePassiveSkills reads each supporter's availability and open skills.
        supporterManager.UpdateData();

        // The order matters. Passive skills and skins feed AllDamageModifier, supporters need
        // that, the totals need the supporters, and the hero needs the totals through
        // TapDamageOfSupportersModifier. Calling UpdateHero earlier would use stale supporter
        // sums.
        UpdatePassiveSkills();
        UpdateSkins();
        UpdateSupporters();
        UpdateTotalSupportersDamage();
        UpdateHero();
        UpdateActiveSkills();
        activeSkillManager.UpdateData();
    }

    /// <summary>
    /// Builds the next enemy for a stage by taking an entry from ObjectManager's Enemies by id and
    /// resetting it with Set. Base HP and gold come from GameConfig, and boss, chest or normal
    /// modifiers are applied on top.
    /// </summary>
    public Enemy GenerateEnemy(int stage)
    {
        // The bonus-gold roll is made once per call and multiplies only the gold, never the HP.
        float gbm = IsGoldBonusRandom ? (float)SingletonScriptableObject<GameConfig>.Instance.goldBonusModifier : 1f;
        double hp = SingletonScriptableObject<GameConfig>.Instance.GetEnemyHp(stage);
        double gold = SingletonScriptableObject<GameConfig>.Instance.GetEnemyGold(stage, hp);

        // A boss appears when the stage is at its boss and either nothing is paused, or a failed
        // boss has waited out FailEnemyCount. If paused without a failure, normal enemies keep
        // coming until the flags are cleared elsewhere.
        if (stageManager.IsBoss && (!IsPauseBoss || (IsFailBoss && FailEnemyCount <= 0)))
        {
            IsPauseBoss = false;
            IsFailBoss = false;

            CurrentEnemy = SingletonMonoBehaviour<ObjectManager>.Instance.Enemies[stageManager.GetBossId()];
            // Boss HP and gold use GameConfig's per-stage boss multipliers and then this object's
            // BossLifeModifier and BossGoldModifier.
            double bossHp = hp * SingletonScriptableObject<GameConfig>.Instance.GetBossHpModifier(stage) * BossLifeModifier;
            double bossGold = gold * SingletonScriptableObject<GameConfig>.Instance.GetBossGoldModifier(stage) * BossGoldModifier;

            CurrentEnemy.Set(bossHp, bossGold * gbm);
            CurrentEnemy.EnemyType = E_EnemyType.Boss;
        }
        else
        {
            // The chest roll happens only when no boss is due. A chest keeps the normal HP and
            // does not count toward FailEnemyCount.
            if (IsChestRandom)
            {
                CurrentEnemy = SingletonMonoBehaviour<ObjectManager>.Instance.Enemies[SingletonScriptableObject<GameConfig>.Instance.chestId];
                double chestGold = SingletonScriptableObject<GameConfig>.Instance.GetChestGold(gold) * ChestGoldModifier;
                CurrentEnemy.Set(hp, chestGold * gbm);
                CurrentEnemy.EnemyType = E_EnemyType.Chest;
            }
            else
            {
                CurrentEnemy = SingletonMonoBehaviour<ObjectManager>.Instance.Enemies[stageManager.GetEnemyId()];
                double enemyGold = gold * GoldModifier;
                CurrentEnemy.Set(hp, enemyGold * gbm);
                CurrentEnemy.EnemyType = E_EnemyType.Normal;

                // Only normal enemies count down the wait before a failed boss can return.
                FailEnemyCount--;
            }
        }

        return CurrentEnemy;
    }

    /// <summary>
    /// Estimates gold earned offline: gold per kill at the current stage times the capped duration,
    /// divided by the estimated time per kill.
    /// </summary>
    public double CalculateOfflineBonus(int offlineDuration)
    {
        // Expected damage per hit uses critical odds. Hero 100, critical ×2, chance 0.1 gives
        // 100×2×0.1 + 100×0.9 = 110, plus the normal (non-boss) supporter total.
        double damage = totalSupportersDamage + (CurrentHeroDamage * CriticalDamageModifier * CriticalChance + CurrentHeroDamage * (1f - CriticalChance));
        double hp = SingletonScriptableObject<GameConfig>.Instance.GetEnemyHp(stageManager.CurrentStage);
        double gold = SingletonScriptableObject<GameConfig>.Instance.GetEnemyGold(stageManager.CurrentStage, hp) * GoldModifier;

        // Example: HP 1000 and damage 500 give 2 + 0.5 = 2.5 per kill. Gold 10 over 100 units then
        // gives 10 × 100 / 2.5 = 400. The 0.5 keeps the divisor from reaching zero.
        return gold * Math.Min(offlineDuration, SingletonScriptableObject<GameConfig>.Instance.offlineTimeLimit) / (hp / damage + 0.5);
    }

    /// <summary>
    /// Computes the same normal, chest and boss gold figures GenerateEnemy uses, without a bonus
    /// roll, and lets GameConfig combine them with the chest and bonus-gold chances.
    /// </summary>
    public double TotalStageMonsterGold(int stage)
    {
        double hp = SingletonScriptableObject<GameConfig>.Instance.GetEnemyHp(stage);
        double gold = SingletonScriptableObject<GameConfig>.Instance.GetEnemyGold(stage, hp) * GoldModifier;
        double chestGold = SingletonScriptableObject<GameConfig>.Instance.GetChestGold(gold) * ChestGoldModifier;
        double bossGold = gold * SingletonScriptableObject<GameConfig>.Instance.GetBossGoldModifier(stage) * BossGoldModifier;

        return SingletonScriptableObject<GameConfig>.Instance.GetTotalStageEnemyGold(gold, chestGold, bossGold, ChestChance, (float)artifactManager.BonusGoldChanceModifier);
    }

    /// <summary>
    /// Builds a weighted set of the robot effects allowed right now and picks one at random.
    /// </summary>
    public RobotEffect GetRandomRobotEffect()
    {
        // Keys are effect ids, so duplicate ids in RobotEffects would make Add throw.
        Dictionary<int, float> probability = new Dictionary<int, float>();

        foreach (RobotEffect robotEffect in robotEffectManager.RobotEffects)
        {
            // Effect id 6 is offered only when the current stage is within 250 of the highest
            // stage reached.
            if (robotEffect.id == 6 && stageManager.CurrentStage < (Statistics.HighestStage - 250))
            {
                continue;
            }
            if (robotEffect.id == 5 && RobotDamageModifier > 5f)
            {
                continue;
            }
            // Ad-based effects are held back early in a first run: below stage 20 with no time
            // travel yet.
            if (robotEffect.isPerAds && stageManager.CurrentStage < 20 && Statistics.TimeTravelCount == 0)
            {
                continue;
            }
            if (robotEffect.isPerAds && !SingletonMonoBehaviour<AdsController>.Instance.IsReady())
            {
                continue;
            }
            // An effect tied to an active skill is left out while that skill is executing; effects
            // with a negative skill id are always eligible here.
            if ((robotEffect.activeSkillId >= 0 && activeSkillManager.ActiveSkills[robotEffect.activeSkillId].Status != E_ActiveSkillStatus.Executing) || robotEffect.activeSkillId < 0)
            {
                probability.Add(robotEffect.id, robotEffect.probability);
            }
        }

        // The chosen id is used directly as an index into RobotEffects, so each effect's id must
        // equal its position.
        int id = Calculation.GetRandomIdInSet(probability);
        return robotEffectManager.RobotEffects[id];
    }

    /// <summary>
    /// Full reset: the time-travel reset first, then currencies, permanent store modifiers,
    /// supporter gain points, skins, achievements, artifacts, statistics, chat and, when withUser
    /// is true, the stored login data.
    /// </summary>
    public void WipeAll(bool withUser)
    {
        // Runs first and needs stageManager to exist, since WipeTimeTravel writes the stage
        // fields.
        WipeTimeTravel();

        // Zeroes both the live and cached amounts so GetProgress cannot add old cached values
        // back.
        CachedCrystals = Crystals = 0;
        CachedFragments = Fragments = 0;
        TimeTravelPotion = 0;
        EventPoint = 0;
        CachedGainPoint = 0;
        CachedLikes = 0;

        StoreDamagePermanentModifier = 1f;
        StoreGoldPermanentModifier = 1f;
        StoreFragmentsPermanentModifier = 1f;

        // Ads are switched back on as part of the reset.
        AdsController.IsShowAds = true;

        // Gain points and availability are cleared here. Levels, evolve counts and passive skills
        // were already reset by WipeTimeTravel.
        for (int i = 0; i < SupporterManager.SupporterData.Length; i++)
        {
            SupporterManager.SupporterData[i].GainPoint = 0;
            SupporterManager.SupporterData[i].IsAvaliable = false;
        }

        // Head, body and weapon fall back to skin ids 0, 1 and 2 while every skin's IsOpen is
        // cleared below.
        heroData.HeadSkinId = 0;
        heroData.BodySkinId = 1;
        heroData.WeaponSkinId = 2;

        // With false, User.Id and the session and social fields are kept, so the same account
        // stays signed in after the wipe.
        if (withUser)
        {
            User.Id = 0;
            User.SessionKey = string.Empty;
            User.SocialType = string.Empty;
            User.SocialToken = string.Empty;
        }

        // Only an event that exists is reset; with none, nothing happens here.
        if (eventManager.CurrentEvent != null)
        {
            eventManager.CurrentEvent.Score = 0;
            eventManager.CurrentEvent.IsSyncScore = false;
        }

        for (int i = 0; i < achievementManager.Achievements.Length; i++)
        {
            achievementManager.Achievements[i].Level = 0;
            achievementManager.Achievements[i].RewardLevel = 0;
        }

        for (int i = 0; i < artifactManager.Artifacts.Length; i++)
        {
            artifactManager.Artifacts[i].Level = 0;
        }

        for (int i = 0; i < skinManager.Skins.Length; i++)
        {
            skinManager.Skins[i].IsOpen = false;
        }

        // Clears the dungeon rollback time along with the other timers.
        DungeonManager.RollbackDateTime = 0L;

        Statistics.CollectedGold = 0;
        Statistics.CollectedCrystals = 0;
        Statistics.CollectedFragments = 0;
        Statistics.HighestStage = 0;
        Statistics.IsSyncHighestStage = false;
        Statistics.HighestSupportersDamage = 0;
        Statistics.TimeTravelCount = 0;
        Statistics.TapAllTimes = 0;
        Statistics.KilledEnemy = 0;
        Statistics.KilledBoss = 0;
        Statistics.KilledChest = 0;
        Statistics.LevelUpSupporters = 0;
        Statistics.CriticalHit = 0;
        Statistics.WeakPointHit = 0;
        Statistics.UsedSkills = 0;
        Statistics.RecoveredSupporters = 0;
        Statistics.OwnedArtifacts = 0;
        Statistics.SelledArtifacts = 0;
        Statistics.CollectedRobotBonus = 0;
        Statistics.DungeonCount = 0;

        // Chat history is wiped as well.
        SingletonMonoBehaviour<ChatController>.Instance.Wipe();

        // Writes the pending preference changes to disk at the end of the reset.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Resets one run. Gold, stage, hero level, supporter progress, active skills and the temporary
    /// robot and store effects go back to their start values. Crystals, fragments, artifacts and
    /// permanent store modifiers are kept.
    /// </summary>
    public void WipeTimeTravel()
    {
        Gold = CachedGold = 0;

        // -1 means no supporter reached yet; CheckIsTimeTravelUnlocked compares against it.
        SupporterManager.HighestSupporterId = -1;

        OfflineBonusGold = 0;
        // Restarts the offline clock from now, so time before the wipe is not counted.
        OfflineTime = DateTime.UtcNow.Ticks;

        // Temporary modifiers return to neutral: 1 for multipliers and 0 for the added enemy
        // count.
        RobotDamageModifier = 1f;
        StoreDamageModifier = 1f;
        StoreEnemyCountModifier = 0;
        IsGuardianShield = false;

        // Sets the stage state to stage 1, enemy 1 and location 0.
        stageManager.CurrentStage = 1;
        stageManager.CurrentEnemyNumber = 1;
        stageManager.CurrentLocationId = 0;
        heroData.Level = 1;

        for (int i = 0; i < SupporterManager.SupporterData.Length; i++)
        {
            SupporterManager.SupporterData[i].Level = 0;
            SupporterManager.SupporterData[i].EvolveCount = 0;
            SupporterManager.SupporterData[i].RecoverDateTime = 0L;

            // Closes every passive-skill slot up to passiveSkillCount, so UpdatePassiveSkills adds
            // no effects for this supporter afterward.
            for (int o = 0; o < SingletonScriptableObject<GameConfig>.Instance.passiveSkillCount; o++)
            {
                SupporterManager.SupporterData[i].SetOpenPassiveSkill(o, false);
            }

            SupporterManager.SupporterData[i].IsAvaliable = false;
        }

        for (int i = 0; i < activeSkillManager.ActiveSkills.Length; i++)
        {
            activeSkillManager.ActiveSkills[i].Wipe();
        }

        // -1 marks that no active skill has been used yet, before CleaningSkills runs.
        ActiveSkillManager.LastUseActiveSkillId = -1;

        ActiveSkillManager.CleaningSkills();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Applies a Progress snapshot. With isAll false it restores only run data: gold, stage, hero
    /// level, supporter level, evolve and recover data, passive slots and active skills.
    /// Currencies, permanent modifiers, skins, achievements, artifacts, rewards and statistics stay
    /// as they are.
    /// </summary>
    public void SetProgress(Progress progress, bool isAll = true)
    {
        // Gold is always restored. The cached gold value is left alone, although GetProgress
        // folded it into progress.gold.
        Gold = progress.gold;

        if (isAll)
        {
            Crystals = progress.crystals;
            Fragments = progress.fragments;
            TimeTravelPotion = progress.timeTravelPotion;
            EventPoint = progress.eventPoint;

            StoreDamageModifier = progress.storeDamageModifier;
            StoreDamagePermanentModifier = progress.storeDamagePermanentModifier;
            StoreGoldPermanentModifier = progress.storeGoldPermanentModifier;
            StoreEnemyCountModifier = progress.storeEnemyCountModifier;
            StoreFragmentsPermanentModifier = progress.storeFragmentsPermanentModifier;

            RobotDamageModifier = progress.robotDamageModifier;
            IsGuardianShield = progress.isGuardianShield;

            AdsController.IsShowAds = progress.isShowAds;

            User.RateApp = progress.user.rateApp;
            User.IsCollectStarterPack = progress.user.isCollectStarterPack;

            DungeonManager.RollbackDateTime = progress.dungeonRollbackDateTime;

            LastDailyRewardTime = progress.lastDailyRewardTime;
            CollectDailyRewardCount = progress.collectedDailyRewardCount;
        }

        // Stage fields go straight into the current stageManager, so UpdateData(E_GameMode) must
        // have run first.
        stageManager.CurrentStage = progress.stage.currentStage;
        stageManager.CurrentEnemyNumber = progress.stage.currentEnemyNumber;
        stageManager.CurrentLocationId = progress.stage.currentLocationId;

        heroData.Level = progress.hero.level;

        if (isAll)
        {
            heroData.HeadSkinId = progress.hero.headSkinId;
            heroData.BodySkinId = progress.hero.bodySkinId;
            heroData.WeaponSkinId = progress.hero.weaponSkinId;
        }

        // Arrays are applied by index, so entry i of the snapshot maps to supporter i; a null
        // array leaves supporters untouched.
        if (progress.supporters != null)
        {
            for (int i = 0; i < progress.supporters.Length; i++)
            {
                SupporterManager.SupporterData[i].Level = progress.supporters[i].level;
                SupporterManager.SupporterData[i].EvolveCount = progress.supporters[i].evolveCount;

                if (isAll)
                {
                    SupporterManager.SupporterData[i].GainPoint = progress.supporters[i].gainPoint;
                }

                SupporterManager.SupporterData[i].RecoverDateTime = progress.supporters[i].recoverDateTime;

                // Only as many slots as the snapshot holds are set; any further slots keep their
                // current state.
                for (int o = 0; o < progress.supporters[i].isOpenPassiveSkills.Length; o++)
                {
                    SupporterManager.SupporterData[i].SetOpenPassiveSkill(o, progress.supporters[i].isOpenPassiveSkills[o]);
                }
            }
        }

        // Active-skill levels and rollback times are restored even in partial mode.
        if (progress.activeSkills != null)
        {
            for (int i = 0; i < progress.activeSkills.Length; i++)
            {
                activeSkillManager.ActiveSkills[i].Level = progress.activeSkills[i].level;
                activeSkillManager.ActiveSkills[i].RollbackDateTime = progress.activeSkills[i].rollbackDateTime;
            }
        }

        // Achievements, artifacts, skins and limited rewards are restored index by index, each
        // only when its array is present.
        if (isAll)
        {
            if (progress.achievements != null)
            {
                for (int i = 0; i < progress.achievements.Length; i++)
                {
                    achievementManager.Achievements[i].Level = progress.achievements[i].level;
                    achievementManager.Achievements[i].RewardLevel = progress.achievements[i].rewardLevel;
                }
            }

            if (progress.artifacts != null)
            {
                for (int i = 0; i < progress.artifacts.Length; i++)
                {
                    artifactManager.Artifacts[i].Level = progress.artifacts[i].level;
                }
            }

            if (progress.skins != null)
            {
                for (int i = 0; i < progress.skins.Length; i++)
                {
                    skinManager.Skins[i].IsOpen = progress.skins[i].isOpen;
                }
            }

            if (progress.limitedRewards != null)
            {
                for (int i = 0; i < progress.limitedRewards.Length; i++)
                {
                    limitedRewardManager.LimitedRewards[i].IsCollected = progress.limitedRewards[i].isCollected;
                }
            }

            Statistics.CollectedGold = progress.statistic.collectedGold;
            Statistics.CollectedCrystals = progress.statistic.collectedCrystals;
            Statistics.CollectedFragments = progress.statistic.collectedFragments;
            Statistics.HighestStage = progress.statistic.highestStage;
            Statistics.HighestSupportersDamage = progress.statistic.highestSupportersDamage;
            Statistics.TimeTravelCount = progress.statistic.timeTravelCount;
            Statistics.TapAllTimes = progress.statistic.tapAllTimes;
            Statistics.KilledEnemy = progress.statistic.killedEnemy;
            Statistics.KilledBoss = progress.statistic.killedBoss;
            Statistics.KilledChest = progress.statistic.killedChest;
            Statistics.LevelUpSupporters = progress.statistic.levelUpSupporters;
            Statistics.CriticalHit = progress.statistic.criticalHit;
            Statistics.WeakPointHit = progress.statistic.weakPointHit;
            Statistics.UsedSkills = progress.statistic.usedSkills;
            Statistics.RecoveredSupporters = progress.statistic.recoveredSupporters;
            Statistics.OwnedArtifacts = progress.statistic.ownedArtifacts;
            Statistics.SelledArtifacts = progress.statistic.selledArtifacts;
            Statistics.CollectedRobotBonus = progress.statistic.collectedRobotBonus;
            Statistics.DungeonCount = progress.statistic.dungeonCount;
        }

        // Writes all preference changes to disk after applying the snapshot.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Builds a full snapshot that SetProgress can apply back. Each array is sized from the live
    /// manager arrays, and currencies include their cached amounts.
    /// </summary>
    public Progress GetProgress()
    {
        Progress progress = new Progress();

        // Cached gold, crystals and fragments are added to the live values here, so the snapshot
        // holds the totals.
        progress.gold = Gold + CachedGold;
        progress.crystals = Crystals + CachedCrystals;
        progress.fragments = Fragments + CachedFragments;
        progress.timeTravelPotion =  TimeTravelPotion;
        progress.eventPoint = EventPoint;

        progress.storeDamageModifier = StoreDamageModifier;
        progress.storeDamagePermanentModifier = StoreDamagePermanentModifier;
        progress.storeGoldPermanentModifier = StoreGoldPermanentModifier;
        progress.storeEnemyCountModifier = StoreEnemyCountModifier;
        progress.storeFragmentsPermanentModifier = StoreFragmentsPermanentModifier;

        progress.robotDamageModifier = RobotDamageModifier;
        progress.isGuardianShield = IsGuardianShield;

        progress.isShowAds = AdsController.IsShowAds;

        progress.dungeonRollbackDateTime = DungeonManager.RollbackDateTime;

        progress.lastDailyRewardTime = LastDailyRewardTime;
        progress.collectedDailyRewardCount = CollectDailyRewardCount;

        progress.user = new Progress.User();
        progress.user.rateApp = User.RateApp;
        progress.user.isCollectStarterPack = User.IsCollectStarterPack;

        progress.stage = new Progress.Stage();
        progress.stage.currentStage = stageManager.CurrentStage;
        progress.stage.currentEnemyNumber = stageManager.CurrentEnemyNumber;
        progress.stage.currentLocationId = stageManager.CurrentLocationId;

        progress.hero = new Progress.Hero();
        progress.hero.level = heroData.Level;
        progress.hero.headSkinId = heroData.HeadSkinId;
        progress.hero.bodySkinId = heroData.BodySkinId;
        progress.hero.weaponSkinId = heroData.WeaponSkinId;

        progress.supporters = new Progress.Supporter[SupporterManager.SupporterData.Length];
        for (int i = 0; i < progress.supporters.Length; i++)
        {
            progress.supporters[i] = new Progress.Supporter();
            progress.supporters[i].level = SupporterManager.SupporterData[i].Level;
            progress.supporters[i].evolveCount = SupporterManager.SupporterData[i].EvolveCount;
            progress.supporters[i].gainPoint = SupporterManager.SupporterData[i].GainPoint;
            progress.supporters[i].recoverDateTime = SupporterManager.SupporterData[i].RecoverDateTime;

            // Sized by passiveSkillCount, not by each supporter's passiveSkillIds length.
            progress.supporters[i].isOpenPassiveSkills = new bool[SingletonScriptableObject<GameConfig>.Instance.passiveSkillCount];
            for (int k = 0; k < progress.supporters[i].isOpenPassiveSkills.Length; k++)
            {
                progress.supporters[i].isOpenPassiveSkills[k] = SupporterManager.SupporterData[i].IsOpenPassiveSkill(k);
            }
        }

        progress.activeSkills = new Progress.ActiveSkill[activeSkillManager.ActiveSkills.Length];
        for (int i = 0; i < progress.activeSkills.Length; i++)
        {
            progress.activeSkills[i] = new Progress.ActiveSkill();
            progress.activeSkills[i].level = activeSkillManager.ActiveSkills[i].Level;
            progress.activeSkills[i].rollbackDateTime = activeSkillManager.ActiveSkills[i].RollbackDateTime;
        }

        progress.achievements = new Progress.Achievement[achievementManager.Achievements.Length];
        for (int i = 0; i < progress.achievements.Length; i++)
        {
            progress.achievements[i] = new Progress.Achievement();
            progress.achievements[i].level = achievementManager.Achievements[i].Level;
            progress.achievements[i].rewardLevel = achievementManager.Achievements[i].RewardLevel;
        }

        progress.artifacts = new Progress.Artifact[artifactManager.Artifacts.Length];
        for (int i = 0; i < progress.artifacts.Length; i++)
        {
            progress.artifacts[i] = new Progress.Artifact();
            progress.artifacts[i].level = artifactManager.Artifacts[i].Level;
        }

        progress.skins = new Progress.Skin[skinManager.Skins.Length];
        for (int i = 0; i < progress.skins.Length; i++)
        {
            progress.skins[i] = new Progress.Skin();
            progress.skins[i].isOpen = skinManager.Skins[i].IsOpen;
        }

        progress.limitedRewards = new Progress.LimitedReward[limitedRewardManager.LimitedRewards.Length];
        for (int i = 0; i < progress.limitedRewards.Length; i++)
        {
            progress.limitedRewards[i] = new Progress.LimitedReward();
            progress.limitedRewards[i].isCollected = limitedRewardManager.LimitedRewards[i].IsCollected;
        }

        progress.statistic = new Progress.Statistics();
        progress.statistic.collectedGold = Statistics.CollectedGold;
        progress.statistic.collectedCrystals = Statistics.CollectedCrystals;
        progress.statistic.collectedFragments = Statistics.CollectedFragments;
        progress.statistic.highestStage = Statistics.HighestStage;
        progress.statistic.highestSupportersDamage = Statistics.HighestSupportersDamage;
        progress.statistic.timeTravelCount = Statistics.TimeTravelCount;
        progress.statistic.tapAllTimes = Statistics.TapAllTimes;
        progress.statistic.killedEnemy = Statistics.KilledEnemy;
        progress.statistic.killedBoss = Statistics.KilledBoss;
        progress.statistic.killedChest = Statistics.KilledChest;
        progress.statistic.levelUpSupporters = Statistics.LevelUpSupporters;
        progress.statistic.criticalHit = Statistics.CriticalHit;
        progress.statistic.weakPointHit = Statistics.WeakPointHit;
        progress.statistic.usedSkills = Statistics.UsedSkills;
        progress.statistic.recoveredSupporters = Statistics.RecoveredSupporters;
        progress.statistic.ownedArtifacts = Statistics.OwnedArtifacts;
        progress.statistic.selledArtifacts = Statistics.SelledArtifacts;
        progress.statistic.collectedRobotBonus = Statistics.CollectedRobotBonus;
        progress.statistic.dungeonCount = Statistics.DungeonCount;

        return progress;
    }

    /// <summary>
    /// Either condition is enough: a hero level at the required threshold, or a highest supporter
    /// id at the required minimum.
    /// </summary>
    public bool CheckIsTimeTravelUnlocked()
    {
        return heroData.Level >= SingletonScriptableObject<GameConfig>.Instance.timeTravelRequirementLevel || SupporterManager.HighestSupporterId >= SingletonScriptableObject<GameConfig>.Instance.timeTravelRequirementMinSupporterId;
    }

    /// <summary>
    /// Convenience overload that discards the bonus breakdown and returns only the total.
    /// </summary>
    public long GetTimeTravelBonus(bool isRealTravel)
    {
        long supportersLevelBonus, stageCompletionBonus, fullTeamBonus, potionBonus;

        return GetTimeTravelBonus(out supportersLevelBonus, out stageCompletionBonus, out fullTeamBonus, out potionBonus, isRealTravel);
    }

    /// <summary>
    /// Adds four parts of the time-travel reward and returns each one through an out parameter for
    /// display.
    /// </summary>
    public long GetTimeTravelBonus(out long supportersLevelBonus, out long stageCompletionBonus, out long fullTeamBonus, out long potionBonus, bool isRealTravel)
    {
        // Starts true, so with no available supporters the full-team bonus is still granted; one
        // dead available supporter turns it off.
        bool fullTeamAlive = true;
        int level = 0;
        for (int i = 0; i < SupporterManager.SupporterData.Length; i++)
        {
            if (SupporterManager.SupporterData[i].IsAvaliable)
            {
                level += SupporterManager.SupporterData[i].Level;
                fullTeamAlive = fullTeamAlive && SupporterManager.SupporterData[i].IsAlive;
            }
        }

        // The artifact bonus and FragmentModifier scale both base bonuses before they are rounded
        // up to whole numbers.
        float timeTravelModifier = (1f + (float)artifactManager.TimeTravelBonusModifier) * FragmentModifier;
        supportersLevelBonus = MathExtensions.CeilToLong(SingletonScriptableObject<GameConfig>.Instance.GetTimeTravelSupporterLevelBonus(level) * timeTravelModifier);
        stageCompletionBonus = MathExtensions.CeilToLong(SingletonScriptableObject<GameConfig>.Instance.GetTimeTravelStageCompletionBonus(stageManager.CurrentStage) * timeTravelModifier);
        // When the team is fully alive this repeats both base bonuses. Supporter 10 and stage 20
        // give a full-team bonus of 30.
        fullTeamBonus = fullTeamAlive ? supportersLevelBonus + stageCompletionBonus : 0L;
        // Only a real travel with at least one potion adds the stage bonus again; continuing the
        // example, the total is 10 + 20 + 30 + 20 = 80.
        potionBonus = isRealTravel && TimeTravelPotion > 0 ? stageCompletionBonus : 0L;

        return supportersLevelBonus + stageCompletionBonus + fullTeamBonus + potionBonus;
    }

    /// <summary>
    /// Seconds since OfflineTime, truncated to an int. It is negative if the stored time lies in
    /// the future.
    /// </summary>
    public int GetOfflineTimeSeconds()
    {
        TimeSpan timeSpan = DateTime.UtcNow.Subtract(SystemExtensions.ToDateTime(OfflineTime));

        int offlineTime = (int)timeSpan.TotalSeconds;

        // A cast that overflows can yield int.MinValue, and that value is mapped to int.MaxValue
        // so the caller sees a maximal duration rather than a large negative one.
        if (offlineTime == int.MinValue)
        {
            offlineTime = int.MaxValue;
        }

        return offlineTime;
    }

    /// <summary>
    /// Fills in gold or fragment amounts for the reward entry at this index and returns that same
    /// entry. The switch keys on the entry's own id field, not on the index passed in.
    /// </summary>
    public DailyReward GetDailyReward(int id)
    {
        DailyReward dailyReward = DailyRewardManager.DailyRewards[id];
        switch (dailyReward.id)
        {
            case 0:
            case 3:
                dailyReward.gifts[0].value = TotalStageMonsterGold(StageManager.CurrentStage);
                break;

            case 7:
            case 10:
            case 14:
            case 17:
                // Example: this id group gets twice the stage gold, so 500 stage gold becomes a
                // 1000 gift.
                dailyReward.gifts[0].value = TotalStageMonsterGold(StageManager.CurrentStage) * 2.0;
                break;

            case 21:
            case 24:
                dailyReward.gifts[0].value = TotalStageMonsterGold(StageManager.CurrentStage) * 3.0;
                break;

            // These ids keep whatever value is already configured in the reward's gifts.
            case 1:
            case 8:
            case 15:
            case 22:
                break;

            case 2:
            case 9:
            case 16:
            case 23:
                break;

            case 4:
            case 11:
            case 18:
            case 25:
                break;

            case 5:
            case 12:
            case 19:
            case 26:
                // The preview uses isRealTravel false, so it never includes the potion bonus.
                dailyReward.gifts[0].value = GetTimeTravelBonus(false);
                break;

            case 6:
                // For this id the computed gold goes into the second gift, leaving the first one
                // as configured.
                dailyReward.gifts[1].value = TotalStageMonsterGold(StageManager.CurrentStage);
                break;

            case 13:
                dailyReward.gifts[0].value = GetTimeTravelBonus(false);
                break;

            case 20:
                break;

            case 27:
                break;
        }

        return dailyReward;
    }

    /// <summary>
    /// Most items cost their configured price truncated to int; three item ids compute their price
    /// from the current state instead.
    /// </summary>
    public int GetStoreItemPrice(int id)
    {
        StoreItem storeItem = storeItemManager.StoreItems[id];

        switch (storeItem.id)
        {
            case 4:
                return GetTimeTravelPrice();

            case 8:
                return GetActiveSkillRollbackPrice();

            case 9:
                return GetInstantlyKillEnemyPrice((int)storeItem.price);

            default:
                return (int)storeItem.price;
        }
    }

    /// <summary>
    /// Example: stage 200 gives 200 × 0.75 + 100 = 250, and stage 3 gives 102.25, which rounds up
    /// to 103.
    /// </summary>
    private int GetTimeTravelPrice()
    {
        return Mathf.CeilToInt(StageManager.CurrentStage * 0.75f + 100);
    }

    /// <summary>
    /// Prices skipping active-skill cooldowns by the total rollback time of skills that are running
    /// or cooling down.
    /// </summary>
    private int GetActiveSkillRollbackPrice()
    {
        float totalRollback = 0f;

        for (int i = 0; i < activeSkillManager.ActiveSkills.Length; i++)
        {
            if (activeSkillManager.ActiveSkills[i].Status == E_ActiveSkillStatus.Rollback || activeSkillManager.ActiveSkills[i].Status == E_ActiveSkillStatus.Executing)
            {
                // Sums GetRollbackTime over those skills; the price formula below treats the total
                // as seconds by dividing by 60.
                totalRollback += activeSkillManager.ActiveSkills[i].GetRollbackTime();
            }
        }

        // With no such skill the price is zero, and this return also keeps Log10 away from zero or
        // negative input.
        if (totalRollback <= 0f)
        {
            return 0;
        }

        // Logarithmic in minutes. 600 seconds gives 50 × log10(10) = 50. Thirty seconds gives
        // about −15, which the floor lifts to 1.
        return Mathf.Max(1, Mathf.CeilToInt(50f * Mathf.Log10(totalRollback / 60f)));
    }

    private int GetInstantlyKillEnemyPrice(int basePrice)
    {
        // Adds one per five stages beyond 2000, using integer division, to the base price. Stage
        // 2500 with base 10 costs 110; stage 2003 or any stage up to 2000 costs just 10.
        return Math.Max(0, (stageManager.CurrentStage - 2000) / 5) + basePrice;
    }

    /// <summary>
    /// Rebuilds passive effects from scratch by clearing them and then re-adding every open skill
    /// of each available, alive supporter.
    /// </summary>
    private void UpdatePassiveSkills()
    {
        passiveSkillManager.Clear();

        // In dungeon mode the manager is only cleared, so supporter passives give no bonus there.
        if (GameMode != E_GameMode.Dungeon)
        {
            for (int i = 0; i < SupporterManager.SupporterData.Length; i++)
            {
                if (SupporterManager.SupporterData[i].IsAvaliable && SupporterManager.SupporterData[i].IsAlive)
                {
                    for (int s = 0; s < SupporterManager.SupporterData[i].passiveSkillIds.Length; s++)
                    {
                        if (SupporterManager.SupporterData[i].IsOpenPassiveSkill(s))
                        {
                            // The supporter index is passed along so per-supporter modifiers such
                            // as SupporterDamageModifiers[i] can be kept apart.
                            passiveSkillManager.AddPassiveEffect(SupporterManager.SupporterData[i].passiveSkillIds[s], SupporterManager.SupporterData[i].passiveSkillValues[s], i);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refreshes derived data after supporter id changes. Passives are rebuilt, all damage is
    /// recomputed, and then each other effect type among that supporter's open skills is handled
    /// once.
    /// </summary>
    public void UpdateSupporterRelatedData(int id)
    {
        UpdatePassiveSkills();

        SupporterData supporterData = SupporterManager.SupporterData[id];

        // AllDamage already recomputes every supporter, the totals and the hero, so it is marked
        // as processed to avoid running that twice.
        UpdateData(E_EffectType.AllDamage);

        List<E_EffectType> processedEffect = new List<E_EffectType>();
        processedEffect.Add(E_EffectType.AllDamage);

        for (int i = 0; i < SingletonScriptableObject<GameConfig>.Instance.passiveSkillCount; i++)
        {
            if (supporterData.IsOpenPassiveSkill(i))
            {
                E_EffectType effectType = passiveSkillManager.PassiveSkills[SupporterManager.SupporterData[id].passiveSkillIds[i]].effectType;
                if (!processedEffect.Contains(effectType))
                {
                    UpdateData(effectType, id);
                    processedEffect.Add(effectType);
                }
            }
            else
            {
                // Stops at the first closed slot. Only the leading run of open skills is
                // considered, so skills are expected to open in order.
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds skin effects from the skins the hero wears in the three slots, cast from 0 to 2 as
    /// E_SkinType.
    /// </summary>
    private void UpdateSkins()
    {
        skinManager.Clear();

        for (int i = 0; i < 3; i++)
        {
            skinManager.AddSkinEffect(heroData.GetSkinId((E_SkinType)i));
        }
    }

    /// <summary>
    /// Rebuilds skin effects and then refreshes each distinct effect type of the worn skins once.
    /// Two skins sharing a type trigger a single update.
    /// </summary>
    public void UpdateSkinsRelatedData()
    {
        UpdateSkins();

        List<E_EffectType> processedEffect = new List<E_EffectType>();

        for (int i = 0; i < 3; i++)
        {
            Skin skin = skinManager.Skins[heroData.GetSkinId((E_SkinType)i)];
            if (!processedEffect.Contains(skin.effectType))
            {
                UpdateData((skin.effectType));
                processedEffect.Add(skin.effectType);
            }
        }
    }

    /// <summary>
    /// Recomputes only what depends on the given effect type. The id is needed by SupporterDamage
    /// and ActiveSkill, which update a single entry.
    /// </summary>
    public void UpdateData(E_EffectType effectType, int id = -1)
    {
        switch (effectType)
        {
            case E_EffectType.TapDamage:
                UpdateHero();
                break;

            // Any broad damage change recomputes supporters, then the totals, then the hero,
            // because hero damage includes a share of supporter damage.
            case E_EffectType.SupportersDamage:
            case E_EffectType.AllDamage:
            case E_EffectType.TotalDPS:
                UpdateSupporters();
                UpdateTotalSupportersDamage();
                UpdateHero();
                break;

            case E_EffectType.SupporterDamage:
                UpdateSupporter(id);
                UpdateTotalSupportersDamage();
                UpdateHero();
                break;

            // Boss damage runs the same full chain, since boss values are derived inside
            // UpdateSupporter and UpdateHero.
            case E_EffectType.BossDamage:
                UpdateSupporters();
                UpdateTotalSupportersDamage();
                UpdateHero();
                break;

            case E_EffectType.WeakPoint:
            case E_EffectType.WeakPointDamage:
                UpdateHero();
                break;

            case E_EffectType.ActiveSkill:
                UpdateActiveSkill(id);
                break;

            case E_EffectType.UpgradeCost:
                UpdateSupporters();
                break;

            // These types change only the stage display, so no damage is recomputed.
            case E_EffectType.StageMonster:
            case E_EffectType.BossLife:
                InterfaceController.Instance.UpdateStageInfo();
                break;

            // Unlisted types fall back to the full supporter, total and hero recomputation.
            default:
                UpdateSupporters();
                UpdateTotalSupportersDamage();
                UpdateHero();
                break;
        }
    }

    /// <summary>
    /// Recomputes the hero's base, boss, weak-point and next-level damage from the modifiers, and
    /// for non-dungeon modes from the supporter total too. It must run after
    /// UpdateTotalSupportersDamage.
    /// </summary>
    private void UpdateHero()
    {
        heroData.UpdateInfo();

        // In a dungeon the damage equals the modifier product alone and ignores hero level. With
        // AllDamage 2 and Tap 1.5, every value is 3, and weak-point damage is 3 times its
        // modifier.
        if (GameMode == E_GameMode.Dungeon)
        {
            double baseDamageModifier = AllDamageModifier * TapDamageModifier;

            double baseDamage = baseDamageModifier;

            double nextBaseDamage = baseDamageModifier;
            double bossDamage = baseDamage;

            double weakPointDamage = bossDamage * WeakPointDamageModifier;

            heroData.SetDamage(Math.Round(baseDamage), Math.Round(bossDamage), Math.Round(weakPointDamage), Math.Round(nextBaseDamage));
        }
        else
        {
            double baseDamageModifier = AllDamageModifier * TapDamageModifier;

            // The passive bonus adds a share of supporter damage before scaling. Base 100,
            // supporters 1000 at 0.01 and modifier 2 give (100 + 10) × 2 = 220.
            double baseDamage = (heroData.BaseDamage + totalSupportersDamage * (float)passiveSkillManager.TapDamageOfSupportersModifier) * baseDamageModifier;
            // This is the gain from the next level, not the next total: (next base − current base)
            // × modifier.
            double nextBaseDamage = (heroData.NextBaseDamage - heroData.BaseDamage) * baseDamageModifier;

            // Boss and weak-point damage build on the base damage, so passive boss bonuses also
            // raise weak-point hits.
            double bossDamage = baseDamage * (1f + (float)passiveSkillManager.AllBossDamageModifier);

            double weakPointDamage = bossDamage * WeakPointDamageModifier;

            heroData.SetDamage(Math.Round(baseDamage), Math.Round(bossDamage), Math.Round(weakPointDamage), Math.Round(nextBaseDamage));
        }
    }

    /// <summary>
    /// Recomputes every supporter's damage whether or not it is available; availability only
    /// matters when the totals are summed.
    /// </summary>
    private void UpdateSupporters()
    {
        for (int i = 0; i < SupporterManager.SupporterData.Length; i++)
        {
            UpdateSupporter(i);
        }
    }

    /// <summary>
    /// Refreshes one supporter's info and sets its normal, boss and next-level damage from its base
    /// damage and the stacked modifiers.
    /// </summary>
    private void UpdateSupporter(int id)
    {
        SupporterData supporterData = SupporterManager.SupporterData[id];

        supporterData.UpdateInfo();

        // Each gain point adds baseGainPointDamageModifier: 3 points at 0.1 give ×1.3. The debuff
        // scales damage down and the other factors scale it up.
        float baseDamageModifier = AllDamageModifier * (1f + (float)passiveSkillManager.SupporterDamageModifiers[id]) * (1f + (float)artifactManager.SupporterDamageModifier) * (1f + supporterData.GainPoint * (float)SingletonScriptableObject<GameConfig>.Instance.baseGainPointDamageModifier) * (1f - (float)DebuffManager.SupporterDamageModifier) * (1f + (float)buildingManager.SupportersDamageModifier);

        double damage = supporterData.BaseDamage * baseDamageModifier;
        // Gives the increase the next level would add, not the next level's total damage.
        double nextDamage = (supporterData.NextBaseDamage - SupporterManager.SupporterData[id].BaseDamage) * baseDamageModifier;

        double bossDamage = damage * (1f + (float)passiveSkillManager.AllBossDamageModifier);

        supporterData.SetDamage(Math.Round(damage), Math.Round(bossDamage), Math.Round(nextDamage));
    }

    /// <summary>
    /// Sums damage over available, alive supporters and records a new best for statistics and the
    /// achievement at index 6.
    /// </summary>
    private void UpdateTotalSupportersDamage()
    {
        totalSupportersDamage = 0;
        totalSupportersBossDamage = 0;

        for (int i = 0; i < SupporterManager.SupporterData.Length; i++)
        {
            SupporterData supporterData = SupporterManager.SupporterData[i];
            if (supporterData.IsAvaliable && supporterData.IsAlive)
            {
                totalSupportersDamage += supporterData.Damage;
                totalSupportersBossDamage += supporterData.BossDamage;
            }
        }

        // The record compares the current-target total, so during a boss fight the boss total is
        // recorded.
        if (CurrentSupportsDamage > Statistics.HighestSupportersDamage)
        {
            Statistics.HighestSupportersDamage = CurrentSupportsDamage;
            achievementManager.SetProgress(6, Statistics.HighestSupportersDamage);
        }
    }

    /// <summary>
    /// Iterates activeSkillCount from GameConfig, which must not exceed the length of the
    /// ActiveSkills array.
    /// </summary>
    private void UpdateActiveSkills()
    {
        for (int i = 0; i < SingletonScriptableObject<GameConfig>.Instance.activeSkillCount; i++)
        {
            UpdateActiveSkill(i);
        }
    }

    /// <summary>
    /// Derives one active skill's price, power, duration and cooldown from its level and its
    /// artifact modifiers.
    /// </summary>
    private void UpdateActiveSkill(int id)
    {
        ActiveSkill activeSkill = activeSkillManager.ActiveSkills[id];

        // Cost grows geometrically and rounds up. initCost 100 with modifier 1.5 at level 2 gives
        // 100 × 2.25 = 225.
        activeSkill.Price = Math.Ceiling(activeSkill.initCost * System.Math.Pow((float)activeSkill.costModifier, activeSkill.Level));
        // Power grows linearly from level 1: initValue at level 1 and initValue + power at level
        // 2.
        activeSkill.Power = activeSkill.initValue + (activeSkill.Level - 1) * activeSkill.power;
        // The duration and rollback use the artifact modifiers stored at this skill's index, so
        // both artifact arrays must cover every skill id.
        activeSkill.Duration = activeSkill.effectPeroid * (1f + (float)artifactManager.ActiveSkillDurationModifiers[id]);
        activeSkill.Rollback = activeSkill.rollbackDuration * (1f + (float)artifactManager.ActiveSkillRollbackModifiers[id]);
    }
}
