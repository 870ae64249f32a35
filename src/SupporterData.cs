using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// One supporter: its configuration and, stored per id in ObscuredPrefs like HeroData, its level,
/// evolutions, gain points, open passive skills and the time a wounded supporter recovers. A level
/// costs initCost * 1.075^level; damage grows with the level and with each evolution by
/// evolveModifier. The level cap rises by supporterEvolveRequiredLevel with each evolution.
/// </summary>
[CreateAssetMenu(fileName = "SupporterData", menuName = "ScriptableObject/SupporterData", order = 1)]
public class SupporterData : ScriptableObject
{
    private const double COST_GROWTH = 1.075;

    public int id;
    public double initCost;
    public double initDamage;
    public int[] passiveSkillIds;
    public ObscuredFloat[] passiveSkillValues;

    public Action onDeadComplete;
    public Action<float> onDeadTimerUpdate;
    public Action<int, float> onRecoverSupporter;

    public int Level
    {
        get { return ObscuredPrefs.GetInt("supporter_level_" + id, 0); }
        set { ObscuredPrefs.SetInt("supporter_level_" + id, value); }
    }

    public int EvolveCount
    {
        get { return ObscuredPrefs.GetInt("supporter_evolve_count_" + id, 0); }
        set { ObscuredPrefs.SetInt("supporter_evolve_count_" + id, value); }
    }

    public int GainPoint
    {
        get { return ObscuredPrefs.GetInt("supporter_gain_point_" + id, 0); }
        set { ObscuredPrefs.SetInt("supporter_gain_point_" + id, value); }
    }

    /// <summary>
    /// UTC ticks when a wounded supporter is back; 0 or a past time means alive.
    /// </summary>
    public long RecoverDateTime
    {
        get { return ObscuredPrefs.GetLong("supporter_recover_date_time_" + id, 0); }
        set { ObscuredPrefs.SetLong("supporter_recover_date_time_" + id, value); }
    }

    /// <summary>
    /// Hired, that is levelled at least once; UpdateInfo keeps it in step with the level.
    /// </summary>
    public bool IsAvaliable
    {
        get { return ObscuredPrefs.GetBool("supporter_is_avaliable_" + id, false); }
        set { ObscuredPrefs.SetBool("supporter_is_avaliable_" + id, value); }
    }

    public bool IsAlive
    {
        get { return RecoverDateTime <= DateTime.UtcNow.Ticks; }
    }

    /// <summary>
    /// Seconds left until a wounded supporter is back.
    /// </summary>
    public float DeadTime
    {
        get { return Mathf.Max(0f, (RecoverDateTime - DateTime.UtcNow.Ticks).ToSeconds()); }
    }

    public int MaxLevel
    {
        get { return (int)SingletonScriptableObject<GameConfig>.Instance.supporterEvolveRequiredLevel * (EvolveCount + 1); }
    }

    public int OpenPassiveSkillCount
    {
        get
        {
            int count = 0;
            while (count < passiveSkillIds.Length && IsOpenPassiveSkill(count))
            {
                count++;
            }

            return count;
        }
    }

    public ObscuredDouble BaseDamage { get; private set; }
    public ObscuredDouble NextBaseDamage { get; private set; }
    public ObscuredDouble BaseUpgradePrice { get; private set; }
    public ObscuredDouble Damage { get; private set; }
    public ObscuredDouble BossDamage { get; private set; }
    public ObscuredDouble DamageIncrease { get; private set; }

    /// <summary>
    /// Evolving costs the next level's price times evolveModifier.
    /// </summary>
    public double EvolvePrice
    {
        get { return Math.Floor(BaseUpgradePrice * (float)SingletonScriptableObject<GameConfig>.Instance.evolveModifier); }
    }

    public bool IsOpenPassiveSkill(int index)
    {
        return ObscuredPrefs.GetBool("supporter_passive_skill_" + id + "_" + index, false);
    }

    public void SetOpenPassiveSkill(int index, bool value)
    {
        ObscuredPrefs.SetBool("supporter_passive_skill_" + id + "_" + index, value);
    }

    private double GetBaseDamage(int level)
    {
        return initDamage * level * Math.Pow((float)SingletonScriptableObject<GameConfig>.Instance.evolveModifier, EvolveCount);
    }

    /// <summary>
    /// The price of the next amount levels, a geometric sum; a single level is BaseUpgradePrice.
    /// </summary>
    public double GetPrice(int amount)
    {
        if (amount == 1)
        {
            return BaseUpgradePrice;
        }

        return Math.Floor(initCost * Math.Pow(COST_GROWTH, Level) * (Math.Pow(COST_GROWTH, amount) - 1) / (COST_GROWTH - 1));
    }

    /// <summary>
    /// Each passive skill costs more than the one before: the next level's price times the number
    /// of the skill.
    /// </summary>
    public double GetPassiveSkillPrice()
    {
        return Math.Floor(BaseUpgradePrice * (OpenPassiveSkillCount + 1));
    }

    /// <summary>
    /// The largest number of levels the currency buys, by binary search; 0 when not even one.
    /// </summary>
    public int GetUpgradableLevel(double currency)
    {
        if (currency < BaseUpgradePrice)
        {
            return 0;
        }

        int up = (int)Math.Min(Math.Ceiling(currency / BaseUpgradePrice) + 1, int.MaxValue - 1);
        int low = 1;

        while ((up - low) > 1)
        {
            int mid = (up + low) / 2;

            if (GetPrice(mid) > currency)
            {
                up = mid;
            }
            else
            {
                low = mid;
            }
        }

        return low;
    }

    public void SetDamage(double damage, double bossDamage, double nextDamage)
    {
        Damage = damage;
        BossDamage = bossDamage;
        DamageIncrease = nextDamage;
    }

    /// <summary>
    /// Must run after Level or EvolveCount change so prices and damage match.
    /// </summary>
    public void UpdateInfo()
    {
        IsAvaliable = Level > 0;
        BaseUpgradePrice = Math.Floor(initCost * Math.Pow(COST_GROWTH, Level));
        BaseDamage = GetBaseDamage(Level);
        NextBaseDamage = GetBaseDamage(Level + 1);
    }

    public void Evolve()
    {
        EvolveCount++;
        UpdateInfo();
    }
}
