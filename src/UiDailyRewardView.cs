/*
 * One day of the daily reward list. Unavailable, Collect and Available switch the button, the
 * reward text and the two markers, and only Available fills the reward text, from the reward
 * DataCenter returns for this view's id.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDailyRewardView : MonoBehaviour
{
    [SerializeField] private Text rewardText;
    [SerializeField] private GameObject receivedGO;
    [SerializeField] private GameObject activeGO;
    [SerializeField] private Button button;

    private int id;

    public void Init(int id)
    {
        this.id = id;
    }

    public void UpdateView()
    {
        DailyReward dailyReward = DataCenter.Instance.GetDailyReward(id);

        // A reward with one gift fills one placeholder; otherwise the first two gifts fill two,
        // and any further gifts are not shown.
        if (dailyReward.gifts.Length == 1)
        {
            rewardText.text = string.Format(Localization.Instance.Get("daily_reward_reward_" + dailyReward.id), dailyReward.gifts[0].GetValueDisplay());
        }
        else
        {
            rewardText.text = string.Format(Localization.Instance.Get("daily_reward_reward_" + dailyReward.id), dailyReward.gifts[0].GetValueDisplay(), dailyReward.gifts[1].GetValueDisplay());
        }
    }

    public void Unavailable()
    {
        button.interactable = false;
        // The reward text is hidden in the locked and received states, so text from an earlier
        // Available is not left showing.
        rewardText.gameObject.SetActive(false);
        receivedGO.SetActive(false);
        activeGO.SetActive(false);
    }

    public void Collect(bool animation = true)
    {
        button.interactable = false;
        rewardText.gameObject.SetActive(false);
        receivedGO.SetActive(true);
        activeGO.SetActive(false);
    }

    public void Available(bool animation = true)
    {
        button.interactable = true;
        rewardText.gameObject.SetActive(true);
        receivedGO.SetActive(false);
        activeGO.SetActive(true);

        // The text is built only here, when the view becomes active.
        UpdateView();
    }
}
