/*
 * Stage status panel. It shows localised stage and enemy-count texts, or in their place a boss
 * button whose label and countdown reflect whether the boss fight is paused. Pressing the boss
 * button pauses or resumes the boss through GameController.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiStageInfoView : MonoBehaviour
{
    [SerializeField]
    private Text stageText;
    [SerializeField]
    private Text enemyText;
    [SerializeField]
    private Button bossButton;
    [SerializeField]
    private Text bossButtonText;
    [SerializeField]
    private Text bossTimeText;

    public void SetStage(int value)
    {
        // The integer overload formats through the string overload, so both use the info_stage
        // template.
        SetStage(value.ToString());
    }

    public void SetStage(string value)
    {
        stageText.text = string.Format(Localization.Instance.Get("info_stage"), value);
    }

    public void SetEnemy(int value, int max)
    {
        // info_enemy receives two arguments, the current count and the maximum, e.g. 3 and 10.
        enemyText.text = string.Format(Localization.Instance.Get("info_enemy"), value, max);
    }

    public void ShowResumeBossButton()
    {
        stageText.gameObject.SetActive(false);
        enemyText.gameObject.SetActive(false);
        bossButton.gameObject.SetActive(true);
        // While the boss can be resumed, the countdown is hidden; the pause variant shows it.
        bossTimeText.gameObject.SetActive(false);
        bossButtonText.text = Localization.Instance.Get("resume_boss");
    }

    public void ShowPauseBossButton()
    {
        stageText.gameObject.SetActive(false);
        enemyText.gameObject.SetActive(false);
        bossButton.gameObject.SetActive(true);
        bossTimeText.gameObject.SetActive(true);
        bossButtonText.text = Localization.Instance.Get("pause_boss");
    }

    public void HideBossButton()
    {
        stageText.gameObject.SetActive(true);
        enemyText.gameObject.SetActive(true);
        bossButton.gameObject.SetActive(false);
    }

    public void SetBossTime(float time)
    {
        // Truncates and then adds one: 4.2 shows 5 and 0.3 shows 1, while a whole 4.0 also shows
        // 5.
        bossTimeText.text = ((int)time + 1).ToString();
    }

    public void OnClickBossButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");

        // Only the game scene pauses a boss; the dungeon shows the button with its timer but has
        // no GameController.
        if (GameController.Instance == null)
        {
            return;
        }

        // The choice follows the stored IsPauseBoss flag, not the button label. Each press flips
        // the state through GameController.
        if (SingletonResources<DataCenter>.Instance.IsPauseBoss)
        {
            GameController.Instance.ResumeBoss();
        }
        else
        {
            GameController.Instance.PauseBoss();
        }
    }
}
