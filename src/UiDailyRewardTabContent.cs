/*
 * Daily reward tab. Each view is bound to its day index, days already collected are marked as
 * received, and the next day's view is made active when the controller reports a reward due.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDailyRewardTabContent : UiTabContent
{
    [SerializeField] private UiDailyRewardView[] uiDailyRewardViews;

    protected override void Init()
    {
        base.Init();

        for (int i = 0; i < uiDailyRewardViews.Length; i++)
        {
            uiDailyRewardViews[i].Init(i);
        }

        UpdateContent();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();
        
        for(int i = 0; i < uiDailyRewardViews.Length; i++) 
        {
            // Rewards are collected in order, so with a count of 3, views 0 to 2 show received and
            // the rest are locked.
            if (i < DataCenter.Instance.CollectDailyRewardCount)
            {
                uiDailyRewardViews[i].Collect(false);
            }
            else
            {
                uiDailyRewardViews[i].Unavailable();
            }
        }

        if (GameController.Instance.CheckDailyReward())
        {
            // The collected count is also the index of the next day's view.
            uiDailyRewardViews[DataCenter.Instance.CollectDailyRewardCount].Available();
        }
    }

    public void OnClickDailyRewardButton(int id)
    {
        AudioManager.Instance.PlaySound("Sounds/Click");
        // Marks the clicked view first and then asks the controller to collect; the tab does not
        // redraw itself here.
        uiDailyRewardViews[id].Collect();
        GameController.Instance.CollectDailyReward();
    }
}
