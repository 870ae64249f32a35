/*
 * Keeps the red-dot notice icons in step with game state. Achievement notices refresh as soon as
 * their events fire. Gold changes only set a dirty flag, which the once-per-second tick uses to
 * recheck active skills and supporters. Daily, clan and chat notices are rechecked on every tick.
 * Each icon's visibility comes from CheckStatus for its E_NoticeType.
 */
using System;
using UnityEngine;

/// <summary>
/// 更新消息通知
/// </summary>
public class NoticeController : MonoBehaviour
{
    [SerializeField]
    private GameObject[] noticIcons = null;

    /// <summary>
    /// Dirty flag that batches frequent gold changes into at most one active-skill and supporter
    /// recheck per second.
    /// </summary>
    private bool isNeedUpdate;

    public static NoticeController Instance { get; private set; }

    private void OnEnable()
    {
        Instance = this;
        GameController.onGoldChanged += OnGoldChanged;
        GameController.onCollectAchievementReward += OnCollectAchievementReward;
        AchievementManager.onAchievementComplete += OnAchievementComplete;
        TimeManager.onEverySecondUpdate += OnEverySecondUpdate;
    }

    private void OnDisable()
    {
        GameController.onGoldChanged -= OnGoldChanged;
        GameController.onCollectAchievementReward -= OnCollectAchievementReward;
        AchievementManager.onAchievementComplete -= OnAchievementComplete;
        TimeManager.onEverySecondUpdate -= OnEverySecondUpdate;
        Instance = null;
    }

    private void OnGoldChanged(double value)
    {
        isNeedUpdate = true;
    }

    private void OnCollectAchievementReward(int value)
    {
        UpdateStatus(E_NoticeType.Achievement);
    }

    private void OnAchievementComplete(int value)
    {
        UpdateStatus(E_NoticeType.Achievement);
    }

    private void OnMessageReceived()
    {
        isNeedUpdate = true;
    }

    private void OnEverySecondUpdate()
    {
        if (isNeedUpdate)
        {
            UpdateStatus(E_NoticeType.ActiveSkill);
            UpdateStatus(E_NoticeType.Supporter);
            isNeedUpdate = false;
        }

        UpdateStatus(E_NoticeType.Daily);
        UpdateStatus(E_NoticeType.Clan);
        UpdateStatus(E_NoticeType.Chat);
    }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        UpdateStatusAll();
    }

    /// <summary>
    /// 更新全部消息
    /// </summary>
    private void UpdateStatusAll()
    {
        // Casts every array index to E_NoticeType, so each index below noticIcons.Length is
        // treated as a notice type.
        for (int i = 0; i < noticIcons.Length; i++)
        {
            UpdateStatus((E_NoticeType)i);
        }
    }


    /// <summary>
    /// 更新消息状态
    /// </summary>
    private void UpdateStatus(E_NoticeType noticeType)
    {
        SetStatus(noticeType, CheckStatus(noticeType));
    }

    /// <summary>
    /// 设置消息状态
    /// </summary>
    private void SetStatus(E_NoticeType noticeType, bool isShow)
    {
        noticIcons[(int)noticeType].SetActive(isShow);
    }

    /// <summary>
    /// 检查消息状态
    /// </summary>
    private bool CheckStatus(E_NoticeType noticeType)
    {
        switch (noticeType)
        {
            case E_NoticeType.Achievement:
                foreach (var achievement in SingletonResources<DataCenter>.Instance.AchievementManager.Achievements)
                {
                    if (achievement.IsReward())
                    {
                        return true;
                    }
                }
                break;
            case E_NoticeType.ActiveSkill:
                foreach (var activeSkill in SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills)
                {
                    // Shown when some skill is not yet learned (Level 0), the hero has reached its
                    // unlockLevel, and gold covers its price.
                    if (activeSkill.Level == 0 && SingletonResources<DataCenter>.Instance.HeroData.Level >= (int)activeSkill.unlockLevel && SingletonResources<DataCenter>.Instance.Gold >= activeSkill.Price)
                    {
                        return true;
                    }
                }
                break;
            case E_NoticeType.Supporter:
                // Only looks at the supporter just after the highest one, and only while
                // HighestSupporterId is below 19. It notifies when that supporter is unowned and
                // gold covers its base upgrade price.
                if (SingletonResources<DataCenter>.Instance.SupporterManager.HighestSupporterId < 19)
                {
                    var supporterData = SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[SingletonResources<DataCenter>.Instance.SupporterManager.HighestSupporterId + 1];
                    if (supporterData.Level == 0 && SingletonResources<DataCenter>.Instance.Gold >= supporterData.BaseUpgradePrice)
                    {
                        return true;
                    }
                }
                break;
            case E_NoticeType.Daily:
                if (GameController.Instance.CheckActivityBonus() || GameController.Instance.CheckDailyReward())
                {
                    return true;
                }
                break;
            case E_NoticeType.Clan:
                // Shown once the current UTC ticks pass DungeonManager.RollbackDateTime.
                if (DateTime.UtcNow.Ticks > DungeonManager.RollbackDateTime)
                {
                    return true;
                }
                break;
            case E_NoticeType.Chat:
                if (SingletonMonoBehaviour<ChatController>.Instance.ContainsBufferMessage())
                {
                    return true;
                }
                break;
        }
        // Any type without a matching case, or whose checks found nothing, hides its icon.
        return false;
    }
}
