/*
 * Activity bonus tab, whose bonuses unlock with time played today. Init binds each view to the
 * bonus at its own index, then UpdateContent marks the first CollectActiveBonusCount views as
 * received and the rest as locked. OnBonusCheck runs at the end of UpdateContent and every second
 * while the tab is enabled. It refreshes the online-time text and, when the controller reports a
 * bonus ready, lights the next view and enables the glowing collect button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiActivityBonusTabContent : UiTabContent
{
    [SerializeField] private Text descriptionText;
    [SerializeField] private Text onlineTimeText;
    [SerializeField] private UiActivityBonusView[] uiActivityBonusViews;

    [SerializeField] private Button getButton;
    [SerializeField] private Text getButtonText;
    [SerializeField] private GameObject getButtonGlowGO;

    private void OnEnable()
    {
        TimeManager.onEverySecondUpdate += OnBonusCheck;
    }

    private void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= OnBonusCheck;
    }

    protected override void Init()
    {
        base.Init();

        for (int i = 0; i < uiActivityBonusViews.Length; i++)
        {
            uiActivityBonusViews[i].Init(i);
        }

        UpdateContent();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();

        descriptionText.text = Localization.Instance.Get("activity_bonus_desc");
        getButtonText.text = Localization.Instance.Get("activity_bonus_collect");

        for (int i = 0; i < uiActivityBonusViews.Length; i++)
        {
            // Bonuses are taken in order, so the count is also the index of the next one: with a
            // count of 2, views 0 and 1 show received and views from 2 on are locked.
            if (i < DataCenter.Instance.CollectActiveBonusCount)
            {
                uiActivityBonusViews[i].Collect(false);
            }
            else
            {
                uiActivityBonusViews[i].Unavailable();
            }
        }

        OnBonusCheck();
    }

    public void OnBonusCheck()
    {
        onlineTimeText.text = string.Format(Localization.Instance.Get("activity_bonus_online_time"), DataCenter.Instance.InGameTodayTime.ToTimeFormat());

        if (GameController.Instance.CheckActivityBonus())
        {
            // The view at index CollectActiveBonusCount is the first one not yet collected, so it
            // is the one switched to active.
            uiActivityBonusViews[DataCenter.Instance.CollectActiveBonusCount].Available();
            getButton.interactable = true;
            getButtonGlowGO.SetActive(true);
        }
        else
        {
            getButton.interactable = false;
            getButtonGlowGO.SetActive(false);
        }
    }

    public void OnClickGetButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");
        // The count is read before CollectActivityBonus, so the view marked and the id passed both
        // refer to the bonus being claimed; UpdateContent then redraws from whatever count the
        // controller leaves.
        uiActivityBonusViews[DataCenter.Instance.CollectActiveBonusCount].Collect();
        GameController.Instance.CollectActivityBonus(DataCenter.Instance.CollectActiveBonusCount);
        UpdateContent();
    }
}
