/*
 * Holds tuning values edited as a ScriptableObject asset and reached as GameConfig.Instance,
 * together with formulas that turn them into prices, health, gold and bonuses. The methods keep no
 * state: each reads its arguments and a few fields such as bossHpModifier, passiveUnlockLevel and
 * enemyCountInStage. Several price methods pass a real result through MathExtensions.CeilToLong.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "GameConfig", menuName = "ScriptableObject/GameConfig", order = 1)]
public class GameConfig : SingletonScriptableObject<GameConfig>
{
    //CHEAT
    public ObscuredString apiUrl;
    public ObscuredString apiKey;

    public ObscuredFloat differenceNetworkTime;
    public ObscuredFloat differenceRealTime;
    public ObscuredInt maxSpeedHackDetected;
    public ObscuredFloat maxTimeScale;
    public ObscuredFloat networkUpdateTime;

    [Space]
    public int supporterCount;
    public int enemyCount;

    //ACHIEVE
    [Space]
    public int achievementCount;
    public int achievementMaxLevel;
    public ObscuredInt[] achievementRewards;

    public int activeSkillCount;
    public int artifactCount;

    public ObscuredInt slashAttackMax;

    public ObscuredFloat baseBonusGoldChance;
    public ObscuredFloat baseBossTime;
    public ObscuredFloat baseChestChance;
    public ObscuredFloat baseCriticalChance;
    public ObscuredFloat baseCriticalDamageModifier;
    public ObscuredFloat baseSupporterDeathChance;
    public ObscuredFloat baseWeakPointDamageModifier;
    public ObscuredFloat baseWeakPointDuration;
    public ObscuredFloat baseWeakPointProbability;
    public ObscuredFloat baseWeakPointRadius;
    public ObscuredFloat baseWeakPointSize;
    public ObscuredFloat baseWeakPointSpeed;
    public ObscuredFloat baseGainPointDamageModifier;

    public float[] bossHpModifier;
    public int chestId;

    public int failEnemyCount;

	public ObscuredInt dropFragmentsAfterStage;
	public ObscuredInt dropFragmentsCount;
	public ObscuredInt dropFragmentsEvery_X_Stage;
	
	public ObscuredInt enemyCountInStage;

    //EVOLVE
    public int[] evolveLevel;
    public ObscuredFloat evolveModifier;
    public ObscuredFloat robotFrequency;
    public ObscuredFloat robotTimeout;
    public ObscuredFloat goldBonusModifier;
    public ObscuredInt supporterEvolveRequiredLevel;

    public ObscuredFloat maxCriticalChance;
	public ObscuredInt maxStage;
	public ObscuredInt minEnemyCountInStage;
    public int offlineTimeLimit;

    //PASSIVE
    public int passiveSkillCount;
    public ObscuredInt[] passiveUnlockLevel;

    public ObscuredInt timeTravelRequirementLevel;
    public ObscuredInt timeTravelRequirementMinSupporterId;

    public float recoverDiscount;
	public int stageInLocation;
	public int normalLocationCount;
    public int[] notificationOfflineBonusTimes;
    public int[] notificationComeBackTimes;

    //LIKE
    [Space]
    public ObscuredFloat likeTimeOutMin;
    public ObscuredFloat likeTimeOutMax;

    [Space]
    public ObscuredInt crystalsAmount;

    //CHAT
    [Space]
    public ObscuredInt chatMessageCharacterLimit;
    public ObscuredInt chatMessagesMax;
    public ObscuredFloat chatUpdateTime;
    public ObscuredInt chatWorldMessagePrice;
    public ObscuredInt chatWorldMessagePrice2;
    public ObscuredFloat chatPrice2Time;


    //SIEGE
    [Space]
    public ObscuredFloat siegeAttakTime;
    public ObscuredFloat siegeAttakWaitTime;
    public ObscuredInt siegeAttakLimit;
    public int[] siegeLocationIds;

    //CLAN
    [Space]
    public ObscuredInt clanNameCharacterLimit;
    public ObscuredInt clanDescriptionCharacterLimit;
    public ObscuredInt clanCreatePrice;
    public Color[] clanColors;

    //DUNGEON
    [Space]
    public ObscuredFloat dungeonWaitTime;
    public ObscuredInt dungeonAdsMax;
    public ObscuredInt dungeonStageCount;

    [Space]
    public Vector3 digitHeroPosition;
    public Vector3 digitTurretPosition;
    public Vector3 enemyPosition;
    public Vector3 inscriptionPosition;

    [Space]
    public Color iconActiveColor;
    public Color iconDisableColor;

    public Color digitDamageColor;
    public Color digitCriticalColor;
    public Color digitTurretColor;
    public Color digitGoldColor;
    public Color digitCrystalColor;
    public Color digitFragmentColor;

    public long GetArtifactReturnValue(int level, int count, float costX, float costY)
    {
        if (level < 1)
        {
            return 0;
        }

        // Purchase price at count - 1 plus upgrade prices for levels 1 to level - 1; level 3,
        // count 2, costX 1 and costY 2 sum terms of 4.6875, 4 and 9 before CeilToLong.
        long returnValue = GetNextArtifactPrice(count - 1);
        for (int a = 1; a < level; a++)
        {
            returnValue += GetArtifactUpgradePrice(a, costX, costY);
        }

        return returnValue;
    }

    public long GetArtifactSellPrice(int count)
    {
        // Count 3 gives 3.375 before CeilToLong; the 75 cap applies from count 11, where 1.5^11 ≈
        // 86.5.
        return MathExtensions.CeilToLong(Math.Min(75.0, Math.Pow(1.5, count)));
    }

    public long GetArtifactUpgradePrice(int level, float costCoX, float costCoY)
    {
        // Level 2 with costX 1 and costY 2 gives 1 × 3^2 = 9.
        return MathExtensions.CeilToLong(costCoX * Math.Pow(level + 1, costCoY));
    }

    public float GetBossGoldModifier(int stage)
    {
        // Cycles through bossHpModifier by stage and halves the entry; stage must be at least 1
        // for a valid index.
        return (bossHpModifier[(stage - 1) % bossHpModifier.Length] * 0.5f);
    }

    public float GetBossHpModifier(int stage)
    {
        // The same cyclic entry, ten times larger on multiples of 100; with five entries, stage
        // 100 uses index 4 × 10.
        return (bossHpModifier[(stage - 1) % bossHpModifier.Length] * (stage % 100 != 0 ? 1 : 10));
    }

    public double GetChestGold(double enemyGold)
    {
        return enemyGold * 10;
    }

    public double GetEnemyGold(int stage, double enemyHp)
    {
        // The share of health paid as gold is 0.06 at stage 1 and 0.015 from stage 10; past stage
        // 2800 it is shrunk by a fixed factor per extra stage.
        return Math.Ceiling(enemyHp * ((0.015 + 0.005 * Math.Max(10 - stage, 0))) * (Math.Pow(0.8912509381, Math.Max(0, stage - 2800))));
    }

    public double GetEnemyHp(int stage)
    {
        // Stage 1 gives ceil(7.85) = 8 and stage 2 gives ceil(12.3245) = 13; growth drops from
        // 1.57 to 1.2 per stage after 156.
        return Math.Ceiling(5 * Math.Pow(1.57, Math.Min(stage, 156)) * Math.Pow(1.2, Math.Max(stage - 156, 0)));
    }

    public long GetNextArtifactPrice(int count)
    {
        // Count 0 gives 2 × 1.25 = 2.5 before CeilToLong.
        return MathExtensions.CeilToLong((count + 2) * Math.Pow(1.25, count + 1));
    }

    public long GetTimeTravelSupporterLevelBonus(int totalLevel)
    {
        return MathExtensions.CeilToLong(totalLevel / 100f);
    }

    public long GetTimeTravelStageCompletionBonus(int stage)
    {
        // Stage 30 gives ceil(2) = 2, then 2^1.7 ≈ 3.25 before CeilToLong.
        return MathExtensions.CeilToLong(Math.Pow(Math.Ceiling(stage / 15f), 1.7f));
    }

    public long GetRecoverPrice(float remainTime, float discount = 0)
    {
        // 900 seconds at discount 0.5 gives 2.5 before CeilToLong.
        return MathExtensions.CeilToLong(remainTime / 180f * (1 - discount));
    }

    public int GetRecoverTime(int supporterId)
    {
        return (supporterId + 1) * 1800;
    }

    public int GetPassiveSkillUnlockedCount(int level)
    {
        // Scans from the last threshold, reading passiveUnlockLevel as ascending; with 10, 25 and
        // 50, level 30 returns 2 and level 5 returns 0.
        for (int a = passiveUnlockLevel.Length - 1; a >= 0; a--)
        {
            if (level >= passiveUnlockLevel[a])
            {
                return a + 1;
            }
        }
        return 0;
    }

    public double GetTotalStageEnemyGold(double enemyGold, double chestGold, double bossGold, float treasureChance, float totalArtifactBonusGoldChance)
    {
        // Chests and normal enemies are weighted by treasureChance, the boss is added, and the
        // bonus chance pays tenfold; 10 enemies, chance 0.1, chest 100, enemy 10, boss 50 and
        // bonus 0.1 give 240 × 1.9 = 456.
        return ((int)enemyCountInStage * treasureChance * chestGold + (int)enemyCountInStage * (1.0f - treasureChance) * enemyGold + bossGold) * (totalArtifactBonusGoldChance * 10 + (1.0f - totalArtifactBonusGoldChance));
    }

    public Color GetDropColor(E_Currency currency)
    {
        switch (currency)
        {
            case E_Currency.Gold: return digitGoldColor;
            case E_Currency.Crystal: return digitCrystalColor;
            case E_Currency.Fragment: return digitFragmentColor;
        }

        // Like and any other currency fall back to the gold color.
        return digitGoldColor;
    }
}
