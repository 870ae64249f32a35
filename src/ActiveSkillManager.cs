/*
 * Timed abilities whose Status moves among Unavailable, Available, Executing and Rollback, with
 * level, end-of-use time and rollback end time stored in ObscuredPrefs as UTC tick counts.
 * UpdateData restores a skill's state after loading, and Resume restarts an execution that is
 * still in progress. Use records the end times and starts a Timer for the duration. When that
 * timer completes, the skill enters Rollback and polls TimeManager.onTimeHightUpdate until the
 * stored rollback time, minus any reduction, has passed. ActiveSkillManager holds the skill
 * assets, refreshes them together, and keeps skill-driven modifiers.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "ActiveSkill", menuName = "ScriptableObject/ActiveSkill", order = 1)]
public class ActiveSkill : ScriptableObject
{
    /// <summary>
    /// Raised by the Status setter on every assignment, even when the value does not change.
    /// </summary>
    public Action<E_ActiveSkillStatus> onChangeStatus;
    public Action<int> onDurationTimerComplete;
    public Action<float, float> onDurationTimerUpdate;
    public Action<float, float> onRollbackUpdate;

    /// <summary>
    /// Writing this field directly changes state without raising onChangeStatus, as UpdateData and
    /// Wipe do.
    /// </summary>
    private E_ActiveSkillStatus status;
    /// <summary>
    /// Seconds taken off the remaining rollback. ReduceRollback replaces it rather than adding to
    /// it, and each Use resets it to 0.
    /// </summary>
    private float reduceRollback;
    private Timer timer;

    public int id;
    public ObscuredFloat initValue;
    public ObscuredFloat power;
    public bool isVariableInteger;
    public ObscuredDouble initCost;
    public ObscuredFloat costModifier;
    public ObscuredFloat rollbackDuration;
    public ObscuredFloat effectPeroid;
    public ObscuredInt unlockLevel;
    public E_EffectType effectType;
    public bool isHeroEffect;
    public Color color;

    public int Level
    {
        get
        {
            return ObscuredPrefs.GetInt("active_skill_level_" + id);
        }
        set
        {
            ObscuredPrefs.SetInt("active_skill_level_" + id, value);
        }
    }

    public E_ActiveSkillStatus Status
    {
        get
        {
            return status;
        }
        set
        {
            status = value;

            if (onChangeStatus != null)
            {
                onChangeStatus(status);
            }
        }
    }
    /// <summary>
    /// These four are in-memory values that are not set here; Use reads Duration and Rollback, so
    /// they must be filled first.
    /// </summary>
    public ObscuredFloat Duration { get; set; }
    public ObscuredFloat Rollback { get; set; }
    public ObscuredFloat Power { get; set; }
    public ObscuredDouble Price { get; set; }

    public float CurrentPower
    {
        get
        {
            return ObscuredPrefs.GetFloat("active_skill_current_power_" + id);
        }
        set
        {
            ObscuredPrefs.SetFloat("active_skill_current_power_" + id, value);
        }
    }
    public bool IsUseRobot
    {
        get
        {
            return ObscuredPrefs.GetBool("active_is_use_robot_" + id);
        }
        set
        {
            ObscuredPrefs.SetBool("active_is_use_robot_" + id, value);
        }
    }
    /// <summary>
    /// UTC ticks; 0 means no use is running.
    /// </summary>
    public long EndUseDateTime
    {
        get
        {
            return ObscuredPrefs.GetLong("active_end_use_date_time_" + id);
        }
        set
        {
            ObscuredPrefs.SetLong("active_end_use_date_time_" + id, value);
        }
    }
    public long RollbackDateTime
    {
        get
        {
            return ObscuredPrefs.GetLong("active_skill_rollback_date_time_" + id);
        }
        set
        {
            ObscuredPrefs.SetLong("active_skill_rollback_date_time_" + id, value);
        }
    }

    /// <summary>
    /// Execution is checked before Level, so a stored unfinished use reports Executing even at
    /// Level 0. It starts no timer; Resume does that from the stored end time.
    /// </summary>
    public void UpdateData()
    {
        status = E_ActiveSkillStatus.Unavailable;

        if (EndUseDateTime > DateTime.UtcNow.Ticks)
        {
            Status = E_ActiveSkillStatus.Executing;
        }
        else if (Level > 0)
        {
            if (RollbackDateTime > DateTime.UtcNow.Ticks)
            {
                StartRollback();
            }
            else
            {
                Status = E_ActiveSkillStatus.Available;
            }
        }
        else
        {
            Status = E_ActiveSkillStatus.Unavailable;
        }
    }

    public void Wipe()
    {
        Level = 0;
        EndUseDateTime = 0;
        RollbackDateTime = 0;

        status = E_ActiveSkillStatus.Unavailable;
        // Detaches rollback polling and stops the duration timer, so no callback from the old run
        // fires later.
        TimeManager.onTimeHightUpdate -= OnRollbackUpdate;

        if (timer != null)
        {
            timer.Stop();
            timer = null;
        }
    }

    public void Activate()
    {
        Status = E_ActiveSkillStatus.Available;
        Level = 1;
        EndUseDateTime = 0;
        RollbackDateTime = 0;
    }

    /// <summary>
    /// The robot path keeps the existing RollbackDateTime rather than setting a new cooldown. For
    /// example, with Duration 30, EndUseDateTime becomes now plus 30 seconds.
    /// </summary>
    public void Use(bool isUseRobot, float curentPower)
    {
        CurrentPower = curentPower;
        reduceRollback = 0;
        IsUseRobot = isUseRobot;
        EndUseDateTime = DateTime.UtcNow.AddSeconds(Duration).Ticks;

        if (!IsUseRobot)
        {
            RollbackDateTime = DateTime.UtcNow.AddSeconds(Rollback).Ticks;
        }
        else
        {
            if (RollbackDateTime > DateTime.UtcNow.Ticks)
            {
                // Pauses polling of a pending cooldown during execution; StartRollback resumes it
                // later with the old end time.
                TimeManager.onTimeHightUpdate -= OnRollbackUpdate;
            }
        }

        StartDurationTimer(Duration);
    }

    public void Resume()
    {
        StartDurationTimer((EndUseDateTime - DateTime.UtcNow.Ticks).ToSeconds());
    }

    void StartDurationTimer(float time)
    {
        Status = E_ActiveSkillStatus.Executing;

        // Stops any earlier timer so only one timer drives the duration callbacks.
        if (timer != null)
        {
            timer.Stop();
        }
        timer = new Timer(time, OnDurationTimerComplete, OnDurationTimerUpdate, false);
    }

    void OnDurationTimerComplete()
    {
        timer.Stop();
        timer = null;

        if (onDurationTimerComplete != null)
        {
            onDurationTimerComplete(id);
        }

        // A skill at Level 0 when the duration ends goes to Unavailable instead of cooling down.
        if (Level > 0)
        {
            StartRollback();
        }
        else
        {
            Status = E_ActiveSkillStatus.Unavailable;
        }
    }

    void OnDurationTimerUpdate(float remainedTime, float totalTime)
    {
        if (onDurationTimerUpdate != null)
        {
            onDurationTimerUpdate(remainedTime, totalTime);
        }
    }

    /// <summary>
    /// Clears the cooldown, but completes it at once only while in Rollback; in any other state the
    /// cleared time takes effect on the next rollback check.
    /// </summary>
    public void RefreshRollback()
    {
        RollbackDateTime = 0;

        if (status == E_ActiveSkillStatus.Rollback)
        {
            OnRollbackComplete();
        }
    }

    public void ReduceRollback(float time)
    {
        reduceRollback = time;
    }

    public float GetRollbackTime()
    {
        // For example, 50 s left with reduceRollback 20 gives 30 s; a result of 0 or less ends the
        // rollback.
        return (RollbackDateTime - DateTime.UtcNow.Ticks).ToSeconds() - reduceRollback;
    }

    void StartRollback()
    {
        Status = E_ActiveSkillStatus.Rollback;

        // Removing the handler before adding it prevents a double subscription when rollback
        // restarts.
        TimeManager.onTimeHightUpdate -= OnRollbackUpdate;
        TimeManager.onTimeHightUpdate += OnRollbackUpdate;
        // Checking at once lets an already-expired cooldown complete without waiting for the next
        // tick.
        OnRollbackUpdate();
    }

    void OnRollbackComplete()
    {
        Status = E_ActiveSkillStatus.Available;
        TimeManager.onTimeHightUpdate -= OnRollbackUpdate;
    }

    void OnRollbackUpdate()
    {
        float remainedTime = GetRollbackTime();
        if (remainedTime <= 0)
        {
            OnRollbackComplete();
        }
        else
        {
            if (onRollbackUpdate != null)
            {
                // Passes the full Rollback length so listeners can show progress.
                onRollbackUpdate(remainedTime, Rollback);
            }
        }
    }
}

public class ActiveSkillManager : MonoBehaviour
{
    public static event Action<int> onUseActiveSkill;

    [SerializeField]
    private ActiveSkill[] activeSkills;

    public ActiveSkill[] ActiveSkills { get { return activeSkills; } }
    public int LastUseActiveSkillId { get; set; }
    public ObscuredFloat NextActiveSkillModifier { get; set; }
    public ObscuredFloat TapDamageModifier { get; set; }
    public ObscuredFloat WeakPointDamageModifier { get; set; }
    public ObscuredFloat GoldDropModifier { get; set; }
    public ObscuredFloat GoldTapModifier { get; set; }

    public void Init()
    {
        // -1 means no skill has been used yet.
        LastUseActiveSkillId = -1;
    }

    public void UpdateData()
    {
        for (int i = 0; i < activeSkills.Length; i++)
        {
            activeSkills[i].UpdateData();
        }
    }

    /// <summary>
    /// Resets four modifiers to zero; NextActiveSkillModifier is left unchanged.
    /// </summary>
    public void CleaningSkills()
    {
        WeakPointDamageModifier = 0f;
        TapDamageModifier = 0f;
        GoldDropModifier = 0;
        GoldTapModifier = 0;
    }
}
