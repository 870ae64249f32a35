/*
 * One row of the activity bonus list. Init sets its fixed time and reward captions from the bonus
 * data, and the tab switches it between locked, received and active by toggling two marker
 * objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiActivityBonusView : MonoBehaviour
{
    [SerializeField] private Text timeText;
    [SerializeField] private Text rewardText;

    [SerializeField] private GameObject receivedGO;
    [SerializeField] private GameObject activeGO;

    private ActivityBonus activityBonus;

    public void Init(int id)
    {
        activityBonus = DataCenter.Instance.ActivityBonusManager.ActivityBonuses[id];

        // The caption shows condition divided by 60, so a condition of 1800 is shown as 30 with
        // the minutes text.
        timeText.text = string.Format(Localization.Instance.Get("activity_bonus_min"), activityBonus.condition / 60f);
        // The text key differs per bonus id, and the gift's formatted value fills its placeholder.
        rewardText.text = string.Format(Localization.Instance.Get("activity_bonus_reward_" + activityBonus.id), activityBonus.gift.GetValueDisplay());
    }

    public void Unavailable()
    {
        receivedGO.SetActive(false);
        activeGO.SetActive(false);
    }

    public void Collect(bool animation = true)
    {
        receivedGO.SetActive(true);
        activeGO.SetActive(false);
    }

    public void Available(bool animation = true)
    {
        receivedGO.SetActive(false);
        activeGO.SetActive(true);
    }
}
