/*
 * Popup that shows the player's event rank and one EventReward's gifts, and forwards the get
 * button to a callback set by the caller. Show fills the texts and one gift view per gift. Hide
 * clears onClickGetButton so a callback from one showing cannot fire on a later one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EventRewardWindow : Window
{
    public Action onClickGetButton;

    [SerializeField]
    private Text  rankText;
    [SerializeField]
    private Text  titleText;
    [SerializeField]
    private Text  descText;
    [SerializeField]
    private UiGiftView[]  uiGiftViews;
    [SerializeField]
    private Button  getButton;
    [SerializeField]
    private Text  getButtonText;

    public void Show(int rank, EventReward eventReward, bool animation = true)
    {
        base.Show(animation);

        rankText.text = rank.ToString();

        titleText.text = Localization.Instance.Get("event_reward_title");
        descText.text = Localization.Instance.Get("event_reward_desc");
        getButtonText.text = Localization.Instance.Get("get");

        // Views beyond the gift count are hidden; gifts beyond the view count are not shown.
        for (int i = 0; i < uiGiftViews.Length; i++)
        {
            if (i < eventReward.gifts.Length)
            {
                uiGiftViews[i].gameObject.SetActive(true);
                uiGiftViews[i].Init(eventReward.gifts[i]);
            }
            else
            {
                uiGiftViews[i].gameObject.SetActive(false);
            }
        }
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickGetButton = null;
    }

    public void OnClickGetButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");

        if (onClickGetButton != null)
        {
            onClickGetButton();
        }
    }
}
