/*
 * Drives the main game HUD and opens its pop-up windows. While enabled, it listens to
 * GameController events and rewrites the gold, crystal, fragment and DPS texts. It also hands out
 * screen positions for fly effects and spawns pooled TextFly objects. Most Show and OnClick
 * methods fetch a window from WindowManager, set its button callbacks and then call Show. Those
 * callbacks close over the caller's id, so each window acts on the item it was opened for. Init
 * must run after DataCenter is loaded, because it reads active skills and currency values from it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 用户界面，点击按钮，显示信息
/// </summary>

public class InterfaceController : MonoBehaviour
{
    /// <summary>
    /// Set in both Awake and OnEnable and cleared in OnDisable, so it is null while this component
    /// is disabled.
    /// </summary>
    public static InterfaceController Instance { get; private set; }

    [SerializeField]
    private UiTabs menuTabs = null;
    public UiTabs MenuTabs { get { return menuTabs; } }

    /// <summary>
    /// Position i in this array belongs to ActiveSkills[i] and to active skill id i, so its order
    /// must follow the skill ids.
    /// </summary>
    [SerializeField]
    private UiActiveSkillView[] activeSkillViews = null;

    [SerializeField]
    private UiStageInfoView stageInfoView = null;
    public UiStageInfoView StageInfoView { get { return stageInfoView; } }

    [SerializeField]
    private UiEnemyInfoView enemyInfoView = null;
    public UiEnemyInfoView EnemyInfoView { get { return enemyInfoView; } }

    [SerializeField]
    private UiLocationTransit locationTransit = null;
    public UiLocationTransit LocationTransit { get { return locationTransit; } }

    [SerializeField]
    private UiSiegeButton uiSiegeButton = null;
    public UiSiegeButton SiegeButton { get { return uiSiegeButton; } }

    [SerializeField]
    private UiEventButton uiEventButton = null;
    public UiEventButton EventButton { get { return uiEventButton; } }

    [SerializeField]
    private Button offlineBonusButton = null; //离线收益按钮

    [SerializeField]
    private Text goldText; //黄金数值文本

    [SerializeField]
    private Text fragmentsText; //碎片数值文本

    [SerializeField]
    private Text crystalsText; //水晶数值文本

    [SerializeField]
    private Text totalDPSText; //每秒输出文本

    [SerializeField]
    private GameObject digitFlyPrefab; //伤害数飞行效果预制体

    [SerializeField]
    private GameObject textFlyPrefab; //文字飞行效果预制体

    /// <summary>
    /// Event subscriptions are paired with OnDisable, so a disabled HUD receives no currency or DPS
    /// updates.
    /// </summary>
    private void OnEnable()
    {
        Instance = this;
        GameController.onTotalDPSUpdated += OnTotalDPSUpdated;
        GameController.onGoldChanged += OnGoldChanged;
        GameController.onCrystalsChanged += OnCrystalsChanged;
        GameController.onFragmentsChanged += OnFragmentsChanged;
    }

    private void OnDisable()
    {
        Instance = null;

        GameController.onTotalDPSUpdated -= OnTotalDPSUpdated;
        GameController.onGoldChanged -= OnGoldChanged;
        GameController.onCrystalsChanged -= OnCrystalsChanged;
        GameController.onFragmentsChanged -= OnFragmentsChanged;
    }

    /// <summary>
    /// 数值显示
    /// </summary>
    private void OnGoldChanged(double value)
    {
        // The event argument is ignored and the current total is read from DataCenter instead,
        // which is why Init can call these handlers with 0.
        goldText.text = SingletonResources<DataCenter>.Instance.Gold.ToDecimalDisplay();
    }

    private void OnCrystalsChanged(long value)
    {
        crystalsText.text = SingletonResources<DataCenter>.Instance.Crystals.ToDecimalDisplay();
    }

    private void OnFragmentsChanged(long value)
    {
        fragmentsText.text = SingletonResources<DataCenter>.Instance.Fragments.ToDecimalDisplay();
    }

    private void OnTotalDPSUpdated(double value)
    {
        // Unlike the currency handlers, DPS is shown straight from the event value.
        totalDPSText.text = value.ToDecimalDisplay();
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        // Escape closes the topmost open window if there is one; with no window open it asks for
        // confirmation before quitting the application.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (WindowManager.Instance.TurnCount() > 0)
            {
                WindowManager.Instance.CurrentWindow().OnClickCloseButton();
            }
            else
            {
                var window = WindowManager.Instance.GetWindow<MessageWindow>();
                window.onClickOkButton = () =>
                {
                    Application.Quit();
                };
                window.onClickCancelButton = () =>
                {
                    window.Hide();
                };
                window.Show(Localization.Instance.Get("msg_close_app"));
            }
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        // Siege, event and offline-bonus buttons start hidden; other code turns them on later, for
        // example through ActiveOfflineBonusButton.
        uiSiegeButton.gameObject.SetActive(false);
        uiEventButton.gameObject.SetActive(false);
        offlineBonusButton.gameObject.SetActive(false);

        // ActiveSkills must hold at least as many entries as there are views, or this indexing
        // throws.
        for (int i = 0; i < activeSkillViews.Length; i++)
        {
            activeSkillViews[i].Init(SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills[i]);
        }

        menuTabs.Init();

        enemyInfoView.Hide();

        // Passing 0 only triggers a refresh; each handler reads its real value from DataCenter.
        OnGoldChanged(0);
        OnCrystalsChanged(0);
        OnFragmentsChanged(0);
    }

    /// <summary>
    /// Like is drawn toward the event button rather than a text counter. Any currency not listed
    /// here returns Vector3.zero.
    /// </summary>
    public Vector3 GetCounterPosition(E_Currency currency)
    {
        switch (currency)
        {
            case E_Currency.Gold:
                return goldText.transform.position;
            case E_Currency.Crystal:
                return crystalsText.transform.position;
            case E_Currency.Fragment:
                return fragmentsText.transform.position;
            case E_Currency.Like:
                return uiEventButton.transform.position;
        }

        return Vector3.zero;
    }

    public Vector3 GetOfflineBonusButtonPosition()
    {
        // Shifts the target down and left by 0.2 on x and y; a button at (1, 1, 0) yields (0.8,
        // 0.8, 0).
        return offlineBonusButton.transform.position - new Vector3(0.2f, 0.2f, 0);
    }

    /// <summary>
    /// The id is used directly as an index into activeSkillViews, so it must be a valid view index.
    /// </summary>
    public Vector3 GetActiveSkillPosition(int id)
    {
        return activeSkillViews[id].transform.position;
    }

    public void ActiveOfflineBonusButton(bool value)
    {
        offlineBonusButton.gameObject.SetActive(value);
    }

    public void UpdateStageInfo()
    {
        var stageManager = SingletonResources<DataCenter>.Instance.StageManager;
        stageInfoView.SetEnemy(stageManager.CurrentEnemyNumber, stageManager.EnemyCountInStage);
    }

    public void ShowDigitFly(string text, Vector3 fromPosition, Color color, bool isScatter = false)
    {
        // The fly object comes from ObjectPool rather than Instantiate, so the prefab must carry a
        // TextFly component.
        var digitFly = ObjectPool.Spawn(digitFlyPrefab).GetComponent<TextFly>();
        digitFly.Play(text, fromPosition, color, isScatter);
    }

    public void ShowActiveSkillTextFly(int activeSkillId)
    {
        var digitFly = ObjectPool.Spawn(textFlyPrefab).GetComponent<TextFly>();
        // Builds the localization key from the skill id (id 2 reads "askill_fail_2") and scatters
        // white text from that skill's view.
        digitFly.Play(Localization.Instance.Get("askill_fail_" + activeSkillId), activeSkillViews[activeSkillId].transform.position, Color.white, true);
    }

    public void ShowActiveSkillAdsWindow(int activeSkillId)
    {
        // If no ad is ready, nothing is shown at all.
        if (SingletonMonoBehaviour<AdsController>.Instance.IsReady())
        {
            var window = WindowManager.Instance.GetWindow<MessageWindow>();
            window.onClickCancelButton = () =>
            {
                window.Hide();
            };
            window.onClickOkButton = () =>
            {
                window.Hide();
                Action<bool> callback = (bool value) =>
                {
                    // The skill's RefreshRollback runs only when the video callback reports true;
                    // a false result leaves the skill unchanged.
                    if (value)
                    {
                        SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills[activeSkillId].RefreshRollback();
                    }
                };
                SingletonMonoBehaviour<AdsController>.Instance.ShowVideo(callback);
            };
            window.Show(Localization.Instance.Get("msg_askill_watch_ads"));
        }
    }

    public void ShowSupporterWindow(int supporterId)
    {
        var window = WindowManager.Instance.GetWindow<SupporterWindow>();
        window.onClickCloseButton = () =>
        {
            window.Hide();
        };
        window.Show(supporterId);
    }

    public void ShowSupporterRecoverWindow(int supporterId)
    {
        var window = WindowManager.Instance.GetWindow<SupporterRecoverWindow>();
        window.onClickCloseButton = () =>
        {
            window.Hide();
        };
        window.onClickOkButton = () =>
        {
            window.Hide();
            GameController.Instance.RecoverSupporter(supporterId, SingletonScriptableObject<GameConfig>.Instance.recoverDiscount);
        };
        window.Show(supporterId);
    }

    public void ShowTimeTravelWindow()
    {
        var window = WindowManager.Instance.GetWindow<TimeTravelWindow>();
        window.onClickCloseButton = () =>
        {
            window.Hide();
        };
        window.onClickOkButton = () =>
        {
            GameController.Instance.UseTimeTravel();
        };
        window.Show();
    }

    public void ShowArtifactWindow(int artifactId)
    {
        var window = WindowManager.Instance.GetWindow<ArtifactWindow>();
        window.onClickSellButton = () =>
        {
            GameController.Instance.SellArtifact(artifactId);
            window.Hide();
        };
        window.onClickCloseButton = () =>
        {
            window.Hide();
        };
        window.Show(artifactId);
    }

    public void ShowGachaWindow()
    {
        var window = WindowManager.Instance.GetWindow<GachaWindow>();
        window.onClickCloseButton = () =>
        {
            window.Hide();
        };
        window.onClickGetButton = () =>
        {
            window.Hide();
        };
        window.Show();
    }

    public void ShowRobotEffectAdsWindow(int robotEffectId)
    {
        var robotEffects = SingletonResources<DataCenter>.Instance.RobotEffectManager.RobotEffects;
        var robotEffect = robotEffects[robotEffectId];
        string text;
        // Effect 6 shows a gold amount: the current stage's total monster gold times the effect
        // value. All other effects show the raw value.
        if (robotEffectId == 6)
        {
            text = string.Format(Localization.Instance.Get("robot_effect_desc_" + robotEffectId), (SingletonResources<DataCenter>.Instance.TotalStageMonsterGold(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage) * (float)robotEffect.value).ToDecimalDisplay());
        }
        else
        {
            // Fractional effects are shown as percentages: a value of 0.25 with isVariableInteger
            // false formats as 25, while integer effects are shown unscaled.
            text = string.Format(Localization.Instance.Get("robot_effect_desc_" + robotEffectId), ((float)robotEffect.value * (robotEffect.isVariableInteger ? 1f : 100f)));
        }
        var window = WindowManager.Instance.GetWindow<MessageWindow>();
        window.onClickCancelButton = () =>
        {
            window.Hide();
            // The robot is hidden whether the player accepts or declines.
            SingletonMonoBehaviour<ObjectManager>.Instance.Robot.Hide();
        };
        window.onClickOkButton = () =>
        {
            // The bonus is collected only if the ad reports a reward; the robot and window are
            // hidden right after the video starts, without waiting for the callback.
            Action<bool> callback = (bool value) =>
            {
                Debug.Log("!!!!!! Ads reward " + value);
                if (value)
                {
                    GameController.Instance.CollectRobotBonus(robotEffectId);
                }
            };
            SingletonMonoBehaviour<AdsController>.Instance.ShowVideo(callback);
            SingletonMonoBehaviour<ObjectManager>.Instance.Robot.Hide();
            window.Hide();
        };
        window.Show(text);

    }

    public void ShowRateAppWindow()
    {
        // The flag is set before the window opens, so closing without rating still counts as
        // shown.
        DataCenter.IsRateAppShowed = true;
        Debug.Log("ShowRateAppWindow");
        var window = WindowManager.Instance.GetWindow<RateAppWindow>();
        window.onClickCloseButton = () =>
        {
            window.Hide();
        };
        window.onClickOkButton = (int stars) =>
        {
            Debug.Log(stars);
            window.Hide();
            User.RateApp = stars;
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("rateApp:stars", stars);
            // Ratings of 3 or more turn off pause ads and open an external review page via
            // Application.OpenURL. Every rating is stored in User.RateApp and sent as a
            // GameAnalytics design event.
            if (stars >= 3)
            {
                SingletonMonoBehaviour<AdsController>.Instance.IsAvailablePauseAds = false;
                Application.OpenURL("market://details?id=com.example.idlegame#details-reviews");
            }
        };
        window.Show();
    }

    public void ShowLogoutUserWindow()
    {
        var window = WindowManager.Instance.GetWindow<MessageWindow>();
        window.onClickOkButton = () =>
        {
            window.Hide();
            GameController.Instance.LogoutUser();
        };
        window.onClickCancelButton = () =>
        {
            window.Hide();
        };
        window.Show(Localization.Instance.Get("msg_logout_user"));
    }

    public void ShowInviteFriendsWindow()
    {
        var window = WindowManager.Instance.GetWindow<InviteFriendsWindow>();
        window.onClickCloseButton = () =>
        {
            window.Hide();
        };
        window.Show();
    }

    public void ShowJoinEventWindow()
    {
        // Reuses TimeTravelWindow in its join-event mode; OK closes it and calls
        // GameController.JoinEvent.
        var window = WindowManager.Instance.GetWindow<TimeTravelWindow>();
        window.onClickCloseButton = () =>
        {
            window.Hide();
        };
        window.onClickOkButton = () =>
        {
            window.Hide();
            GameController.Instance.JoinEvent();
        };
        window.ShowJoinEvent();
    }

    public void ShowGotGiftWindow(Gift gift)
    {
        // Wraps the single gift in a one-element array so both overloads share one window path.
        ShowGotGiftWindow(new Gift[] { gift });
    }

    public void ShowGotGiftWindow(Gift[] gifts)
    {
        var gotWindow = WindowManager.Instance.GetWindow<GotGiftWindow>();
        gotWindow.onClickCloseButton = () =>
        {
            gotWindow.Hide();
        };
        gotWindow.Show(gifts);
    }

    public void ShowDailyWindow()
    {
        var dailyRewardWindow = WindowManager.Instance.GetWindow<DailyWindow>();
        dailyRewardWindow.onClickCloseButton = () =>
        {
            dailyRewardWindow.Hide();
        };
        dailyRewardWindow.Show();
    }

    public void HideDailyWindow()
    {
        WindowManager.Instance.GetWindow<DailyWindow>().Hide();
    }

    public void OnClickStoreButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
        var window = WindowManager.Instance.GetWindow<StoreWindow>();
        window.onClickCloseButton = () =>
        {
            window.Hide();
        };
        window.Show();
    }

    public void OnClickAchievementsButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
        var window = WindowManager.Instance.GetWindow<AchievementsWindow>();
        window.onClickCloseButton = () =>
        {
            window.Hide();
        };
        window.Show();
    }

    public void OnClickDailyButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
        ShowDailyWindow();
    }

    public void OnClickClansButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");

        // Entering clans needs a social token; without one the player is offered a login through
        // GameController.LoginVk instead.
        if (string.IsNullOrEmpty(User.SocialToken))
        {
            var window = WindowManager.Instance.GetWindow<MessageWindow>();
            window.onClickCancelButton = () =>
            {
                window.Hide();
            };
            window.onClickOkButton = () =>
            {
                window.Hide();
                GameController.Instance.LoginVk();
            };
            window.Show(Localization.Instance.Get("msg_clans_need_social"));
        }
        else
        {
            // Pending PlayerPrefs are written to disk before the scene changes.
            PlayerPrefs.Save();
            SceneController.Instance.LoadScene("Scenes/ClanScene");
        }
    }

    public void OnClickSettingsButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
        var window = WindowManager.Instance.GetWindow<SettingsWindow>();
        window.onClickCloseButton = () =>
        {
            window.Hide();
        };
        window.Show();
    }

    public void OnClickOfflineBonusButton()
    {
        // With no offline gold left, the button just hides itself, with no click sound.
        if (DataCenter.OfflineBonusGold <= 0)
        {
            ActiveOfflineBonusButton(false);
            return;
        }
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
        // When an ad is ready, the player picks between a plain collect and an ad-backed
        // CollectOfflineBonus(true). Without an ad, the normal bonus is collected at once with no
        // window.
        if (SingletonMonoBehaviour<AdsController>.Instance.IsReady())
        {
            var window = WindowManager.Instance.GetWindow<OfflineBonusWindow>();
            window.onClickOkButton = () =>
            {
                window.Hide();
                GameController.Instance.CollectOfflineBonus();
            };
            window.onClickAdsButton = () =>
            {
                window.Hide();
                Action<bool> callback = (bool value) =>
                {
                    if (value)
                    {
                        GameController.Instance.CollectOfflineBonus(true);
                    }
                };
                SingletonMonoBehaviour<AdsController>.Instance.ShowVideo(callback);
            };
            window.Show(DataCenter.OfflineBonusGold);
        }
        else
        {
            GameController.Instance.CollectOfflineBonus();
        }
    }

    public void OnClickEventButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
        var window = WindowManager.Instance.GetWindow<EventWindow>();
        window.onClickButton = () =>
        {
            window.Hide();
            // Members of the current event only get the window closed. Non-members need a social
            // token first, and otherwise go on to the join prompt.
            if (!SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.IsMemeber)
            {
                if (string.IsNullOrEmpty(User.SocialToken))
                {
                    var msgWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    msgWindow.onClickCancelButton = () =>
                    {
                        msgWindow.Hide();
                    };
                    msgWindow.onClickOkButton = () =>
                    {
                        msgWindow.Hide();
                        GameController.Instance.LoginVk();
                    };
                    msgWindow.Show(Localization.Instance.Get("msg_event_need_social"));
                }
                else
                {
                    ShowJoinEventWindow();
                }
            }
        };
        window.onClickCloseButton = () =>
        {
            window.Hide();
        };
        window.Show();
    }

    public void OnClickSiegeButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
        var window = WindowManager.Instance.GetWindow<SiegeInfoWindow>();
        // The attack callback leaves the siege window open; only the close button hides it.
        window.onClickAttackButton = () =>
        {
            GameController.Instance.AttackSiege();
        };
        window.onClickCloseButton = () =>
        {
            window.Hide();
        };
        window.Show();
    }

    public void OnClickTestGUI()
    {

    }
}
