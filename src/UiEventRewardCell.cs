/*
 * One row of the event reward list. Init keeps the EventReward, shows a gift view per gift and
 * hides spare views, and sets the rank label from a key built from the reward id. EventWindow
 * calls SetSelect to highlight the tier matching the player's rank.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiEventRewardCell : MonoBehaviour
{
    [SerializeField]
    private RectTransform  rectTransform;
    [SerializeField]
    private GameObject  selectGO;
    [SerializeField]
    private Text  rangText;
    [SerializeField]
    private UiGiftView[]  uiGiftViews;

    EventReward eventReward;

    public RectTransform RectTransform { get { return rectTransform; } }

    public void Init(EventReward eventReward)
    {
        this.eventReward = eventReward;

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

        UpdateText();
    }

    /// <summary>
    /// Reads eventReward, so Init must run first.
    /// </summary>
    public void UpdateText()
    {
        rangText.text = Localization.Instance.Get("event_rank_" + eventReward.id);
    }

    public void SetSelect(bool isSelect)
    {
        selectGO.SetActive(isSelect);
    }
}
