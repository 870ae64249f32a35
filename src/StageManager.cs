using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The stage run of normal mode, stored in ObscuredPrefs so it survives restarts. Every stage has
/// EnemyCountInStage enemies and then its boss; every stageInLocation stages the next location of
/// the normalLocationCount normal ones begins, after the last the first comes again.
/// </summary>
public class StageManager
{
    public virtual bool IsBoss
    {
        get { return CurrentEnemyNumber > EnemyCountInStage; }
    }

    public virtual int CurrentStage
    {
        get { return ObscuredPrefs.GetInt("current_stage", 1); }
        set { ObscuredPrefs.SetInt("current_stage", value); }
    }

    public virtual int CurrentEnemyNumber
    {
        // Capped at one past the enemy count: enemies met while the boss is paused do not count.
        get { return Mathf.Min(ObscuredPrefs.GetInt("current_enemy_number", 1), EnemyCountInStage + 1); }
        set { ObscuredPrefs.SetInt("current_enemy_number", value); }
    }

    public virtual int CurrentLocationId
    {
        get { return ObscuredPrefs.GetInt("current_location_id", 0); }
        set { ObscuredPrefs.SetInt("current_location_id", value); }
    }

    public Location CurrentLocation { get; set; }

    /// <summary>
    /// Artifacts and the store take enemies away, down to minEnemyCountInStage.
    /// </summary>
    public int EnemyCountInStage
    {
        get
        {
            return Mathf.Max((int)SingletonScriptableObject<GameConfig>.Instance.minEnemyCountInStage, (int)SingletonScriptableObject<GameConfig>.Instance.enemyCountInStage - SingletonResources<DataCenter>.Instance.StageEnemyModifier);
        }
    }

    /// <summary>
    /// The bosses of a location take turns stage by stage.
    /// </summary>
    public int GetBossId()
    {
        int[] ids = CurrentLocation.bossEnemyIds;
        return ids[(CurrentStage - 1) % ids.Length];
    }

    public int GetEnemyId()
    {
        int[] ids = CurrentLocation.enemyIds;
        return ids[Random.Range(0, ids.Length)];
    }

    /// <summary>
    /// The location a stage begins, or -1 when the stage stays in the location of the stage before.
    /// </summary>
    public int GetSwapLocationId(int stage)
    {
        int stageInLocation = SingletonScriptableObject<GameConfig>.Instance.stageInLocation;
        if (stage <= 1 || (stage - 1) % stageInLocation != 0)
        {
            return -1;
        }

        return (stage - 1) / stageInLocation % SingletonScriptableObject<GameConfig>.Instance.normalLocationCount;
    }

    public void NextStage()
    {
        if (CurrentStage < (int)SingletonScriptableObject<GameConfig>.Instance.maxStage)
        {
            CurrentStage++;
        }

        CurrentEnemyNumber = 1;
    }
}
