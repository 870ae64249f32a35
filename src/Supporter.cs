using System;
using UnityEngine;

/// <summary>
/// A supporter on the field. While shown and alive it attacks every attackInterval seconds with its
/// damage per second for that time (boss damage against a boss). A wounded supporter waits out its
/// recover time; at the end its data asks for the recovery, which is then free.
/// </summary>
public class Supporter : MonoBehaviour
{
    public Action<int, double> onAttack;

    [SerializeField]
    private Animator animator;
    [SerializeField]
    private float attackInterval = 1f;

    private int idleHash = Animator.StringToHash("IdleAnimation");
    private int attackHash = Animator.StringToHash("AttackAnimation");
    private int dieHash = Animator.StringToHash("DieAnimation");

    private SupporterData supporterData;
    private Timer deadTimer;
    private float attackFactor;
    private bool isIdle;

    public void SetSupporterData(SupporterData data)
    {
        supporterData = data;
    }

    private void OnDestroy()
    {
        StopDeadTimer();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        isIdle = false;

        SupporterManager supporterManager = SingletonResources<DataCenter>.Instance.SupporterManager;
        if (supporterData.id > supporterManager.HighestSupporterId)
        {
            supporterManager.HighestSupporterId = supporterData.id;
            SingletonMonoBehaviour<ObjectManager>.Instance.UpdateBackgroundPlatforms();
        }

        // A supporter wounded before the scene was loaded goes on waiting for the rest of its time.
        if (!supporterData.IsAlive)
        {
            StartDeadTimer(supporterData.DeadTime);
            Play(dieHash);
        }
        else
        {
            Play(idleHash);
        }
    }

    public void Die(float deadTime)
    {
        supporterData.RecoverDateTime = DateTime.UtcNow.Ticks + TimeSpan.FromSeconds(deadTime).Ticks;
        StartDeadTimer(deadTime);
        Play(dieHash);
    }

    public void Recover()
    {
        StopDeadTimer();
        supporterData.RecoverDateTime = 0;
        attackFactor = 0f;
        Play(idleHash);
    }

    /// <summary>
    /// Stops attacking until shown again.
    /// </summary>
    public void Idle()
    {
        isIdle = true;
        Play(idleHash);
    }

    private void Update()
    {
        if (isIdle || !supporterData.IsAlive || SingletonResources<DataCenter>.Instance.CurrentEnemy == null)
        {
            return;
        }

        attackFactor += Time.deltaTime;
        if (attackFactor < attackInterval)
        {
            return;
        }
        attackFactor -= attackInterval;

        Enemy enemy = SingletonResources<DataCenter>.Instance.CurrentEnemy;
        double damage = enemy.EnemyType == E_EnemyType.Boss ? supporterData.BossDamage : supporterData.Damage;

        Play(attackHash);

        if (onAttack != null)
        {
            onAttack(supporterData.id, damage * attackInterval);
        }
    }

    private void Play(int hash)
    {
        animator.enabled = true;
        animator.Play(hash, -1, 0f);
        animator.Update(0f);
    }

    private void StartDeadTimer(float deadTime)
    {
        StopDeadTimer();
        deadTimer = new Timer(deadTime, OnDeadTimerComplete, OnDeadTimerUpdate);
    }

    private void StopDeadTimer()
    {
        if (deadTimer != null)
        {
            deadTimer.Stop();
            deadTimer = null;
        }
    }

    private void OnDeadTimerUpdate(float remainedTime, float totalTime)
    {
        if (supporterData.onDeadTimerUpdate != null)
        {
            supporterData.onDeadTimerUpdate(remainedTime);
        }
    }

    private void OnDeadTimerComplete()
    {
        deadTimer = null;

        if (supporterData.onDeadComplete != null)
        {
            supporterData.onDeadComplete();
        }

        // The time is up, so the recovery costs nothing.
        if (supporterData.onRecoverSupporter != null)
        {
            supporterData.onRecoverSupporter(supporterData.id, 0f);
        }
    }
}
