/*
 * Drives one enemy's life cycle. Set loads health and rounded gold, and Show plays the show
 * animation and starts a timer for bosses. OnShowEndAnimation then makes the enemy Alive, so
 * Attacked begins taking damage. Damage is clamped at zero, and reaching zero calls Dead, which
 * fires onDead and then Hide; OnHideEndAnimation deactivates the object and fires onHide.
 * isShowAnimation tells the two end handlers which animation is current, so an event from an
 * interrupted animation is ignored. Boss timer ticks are forwarded and may kill one random
 * supporter.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public Action onShow;
    public Action<double, E_AttackType> onAttacked;
    public Action onDead;
    public Action onHide;

    public Action<float, float> onBossTimerUpdate;
    public Action onBossTimerComplete;

    [SerializeField]
    private int id;

    [SerializeField]
    private Animator animator;

    public int Id
    {
        get { return id; }
    }

    public E_EnemyType EnemyType { get; set; }
    public E_EnemyStatus EnemyStatus { get; private set; }
    public ObscuredDouble TotalHp { get; private set; }
    public ObscuredDouble Hp { get; private set; }
    public double Gold { get; private set; }
    public string Name 
    {
        get { return Localization.Instance.Get("enemy_name_" + Id); }
    }

    private Timer bossTimer;

    private bool isKillSupporter;
    private float killSupporterTime;

    private bool isShowAnimation;

    private void OnDisable()
    {
        if (bossTimer != null)
        {
            bossTimer.Stop();
        }
        bossTimer = null;
    }

    [SerializeField]
    private string sortingLayerName = "Enemy";
    public void Awake()
    {
        // Inactive children are included, and every renderer gets the configured sorting layer
        // with order 1.
        SpriteRenderer[] spriteRenderers = this.GetComponentsInChildren<SpriteRenderer>(true);
        int sortingLayerId = SortingLayer.NameToID(sortingLayerName);
        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            spriteRenderer.sortingLayerID = sortingLayerId;
            spriteRenderer.sortingOrder = 1;
        }
    }

    public void Set(double hp, double gold)
    {
        EnemyStatus = E_EnemyStatus.Transit;

        TotalHp = Hp = hp;
        Gold = Math.Round(gold);
    }

    #region Action

    private int showHash = Animator.StringToHash("ShowAnimation");
    private int attackedHash = Animator.StringToHash("AttackedAnimation");
    private int hideHash = Animator.StringToHash("HideAnimation");

    public void Show()
    {
        isShowAnimation = true;

        EnemyStatus = E_EnemyStatus.Transit;
        gameObject.SetActive(true);


        // Restarting at normalized time 0 and calling Update(0) applies the first frame at once.
        animator.Play(showHash, -1, 0.0f);
        animator.Update(0);

        if(EnemyType == E_EnemyType.Boss)
        {
            bossTimer = new Timer(DataCenter.Instance.BossTime, OnBossTimerComplete, OnBossTimerUpdate, false);

            if(!DataCenter.Instance.IsGuardianShield)
            {
                // min(0.2, base × floor(stage / 100)), scaled by the artifact modifier after the
                // cap; base 0.05, stage 250 and modifier 0.5 give min(0.2, 0.1) × 1.5 = 0.15, and
                // below stage 100 the chance is 0.
                isKillSupporter = UnityEngine.Random.value <= Mathf.Min(0.2f, (float)GameConfig.Instance.baseSupporterDeathChance * Mathf.FloorToInt(DataCenter.Instance.StageManager.CurrentStage / 100.0f)) * (1.0f + (float)DataCenter.Instance.ArtifactManager.SupporterDeathChanceModifier);
                // The kill fires once the remaining time drops to this value, which keeps 5
                // seconds clear at each end of baseBossTime.
                killSupporterTime = UnityEngine.Random.Range(5.0f, GameConfig.Instance.baseBossTime - 5.0f);
            }
        }
    }

    public void BossTimerRestart()
    {
        bossTimer.Restart();
    }

    private void OnBossTimerUpdate(float remainedTime, float totalTime)
    {
        if(onBossTimerUpdate != null)
        {
            onBossTimerUpdate(remainedTime, totalTime);
        }

        if(isKillSupporter && killSupporterTime >= remainedTime)
        {
            GameController.Instance.KillRandomSupporter(0.0f);
            // Cleared so at most one supporter dies per boss.
            isKillSupporter = false;
        }
    }

    private void OnBossTimerComplete()
    {
        if (onBossTimerComplete != null)
        {
            onBossTimerComplete();
        }
    }

    private void Dead()
    {
        // Set before onDead and Hide, so Hide keeps Dead instead of Transit and later hits are
        // ignored.
        EnemyStatus = E_EnemyStatus.Dead;

        if (onDead != null)
        {
            onDead();
        }

        Hide();
    }

    public void Hide()
    {
        // A pending show-end event now does nothing, and the hide-end event may deactivate the
        // object.
        isShowAnimation = false;

        if (EnemyStatus != E_EnemyStatus.Dead)
        {
            EnemyStatus = E_EnemyStatus.Transit;
        }

        if (bossTimer != null)
        {
            bossTimer.Stop();
            bossTimer = null;
        }

        animator.Play(hideHash, -1, 0.0f);
        animator.Update(0);
    }

    public void Attacked(double damage, E_AttackType attackType)
    {
        // Alive
        if (EnemyStatus == E_EnemyStatus.Alive)
        {
            // The clamp lets the exact check below catch overkill: 30 hp hit for 50 becomes 0 and
            // dies.
            Hp = (Math.Max((double)Hp - damage, 0));
            if(attackType != E_AttackType.Supporters)
            {
                animator.Play(attackedHash, -1, 0.0f);
                animator.Update(0);
            }

            // Runs before the death check, so listeners see the killing blow before onDead.
            if (onAttacked != null)
            {
                onAttacked(damage, attackType);
            }

            if(Hp == 0)
            {
                Dead();
            }
        }
    }

    #endregion

    /// <summary>
    /// Skips the Alive check, so onDead and Hide run even for an enemy still in transit.
    /// </summary>
    public void InstantlyKill()
    {
        Hp = 0;
        Dead();
    }

    #region Event

    public void OnShowEndAnimation()
    {
        if (!isShowAnimation)
        {
            return;
        }

        EnemyStatus = E_EnemyStatus.Alive;

        if (onShow != null)
        {
            onShow();
        }
    }

    public void OnHideEndAnimation()
    {
        if (isShowAnimation)
        {
            return;
        }

        gameObject.SetActive(false);

        if (onHide != null)
        {
            onHide();
        }
    }

    #endregion
}
