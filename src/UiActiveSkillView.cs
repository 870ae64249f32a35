/*
 * Shows one active skill's button: icon, timer fill and text, and an ads badge, all redrawn from
 * callbacks that the skill itself invokes. Init stores the skill, puts three view methods into its
 * delegate fields and draws the current status at once. OnEnable and OnDisable add and remove
 * those delegates and the static ad-availability handler, so the skill only writes into an enabled
 * view. The click handler reads the same status to either use the skill or open the ad window for
 * a skill in rollback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiActiveSkillView : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private Image timerImage;
    [SerializeField] private Text timerText;
    [SerializeField] private GameObject adsGO;

    [SerializeField] private Sprite onSprite;
    [SerializeField] private Sprite offSprite;

    [SerializeField] private Sprite onTimerSprite;
    [SerializeField] private Sprite offTimerSprite;

    /// <summary>
    /// The skill being drawn; it stays null until Init, and OnEnable checks it to decide whether to
    /// reconnect.
    /// </summary>
    private ActiveSkill activeSkill;

    /// <summary>
    /// Timer text tint while Executing; offColor, opaque white, is used in Rollback.
    /// </summary>
    private Color onColor = new Color32(255, 217, 42, 255);
    private Color offColor = new Color32(255, 255, 255, 255);

    private void OnEnable()
    {
        AdsController.onVideoAvailableChanged += OnVideoAvailabilityChanged;

        // Listens to the skill again when enabled after Init.
        if (activeSkill != null)
            Init(activeSkill);
    }

    private void OnDisable()
    {
        AdsController.onVideoAvailableChanged -= OnVideoAvailabilityChanged;

        // Clears the skill's callbacks so it stops writing into this view while it is disabled;
        // OnEnable sets them again. This assumes Init already ran; otherwise activeSkill is null
        // and these lines throw.
        activeSkill.onChangeStatus = null;
        activeSkill.onDurationTimerUpdate = null;
        activeSkill.onRollbackUpdate = null;
    }

    public void Init(ActiveSkill activeSkill)
    {
        this.activeSkill = activeSkill;


        // Plain assignment replaces any handler already in the fields, so a skill reports to one
        // view at a time and a later Init on another view takes it over.
        activeSkill.onChangeStatus = OnChangeStatus;
        activeSkill.onDurationTimerUpdate = OnDurationTimerUpdate;
        activeSkill.onRollbackUpdate = OnRollbackTimerUpdate;

        // Draws the present status now rather than waiting for the skill's next change.
        OnChangeStatus(activeSkill.Status);
    }

    /// <summary>
    /// Each case sets every widget it shows. Available shows a full on-timer ring with no text,
    /// Executing adds tinted text, Rollback switches to the off sprites, and Unavailable hides the
    /// icon, text, ring and badge.
    /// </summary>
    private void OnChangeStatus(E_ActiveSkillStatus activeSkillStatus)
    {
        switch (activeSkillStatus)
        {
            case E_ActiveSkillStatus.Available:
                image.enabled = true;
                image.sprite = onSprite;

                timerText.gameObject.SetActive(false);
                timerImage.gameObject.SetActive(true);
                timerImage.sprite = onTimerSprite;
                // Sizes the timer image to the new sprite's pixel rect, so on and off sprites of
                // different sizes are not stretched to each other's size.
                timerImage.rectTransform.sizeDelta = timerImage.sprite.rect.size;
                timerImage.fillAmount = 1;
                adsGO.SetActive(false);
                break;

            case E_ActiveSkillStatus.Executing:
                image.enabled = true;
                image.sprite = onSprite;

                timerText.gameObject.SetActive(true);
                timerText.color = onColor;
                timerImage.gameObject.SetActive(true);
                timerImage.sprite = onTimerSprite;
                timerImage.rectTransform.sizeDelta = timerImage.sprite.rect.size;
                timerImage.fillAmount = 1;
                adsGO.SetActive(false);
                break;

            case E_ActiveSkillStatus.Rollback:
                image.enabled = true;
                image.sprite = offSprite;

                timerText.gameObject.SetActive(true);
                timerText.color = offColor;
                timerImage.gameObject.SetActive(true);
                timerImage.sprite = offTimerSprite;
                timerImage.rectTransform.sizeDelta = timerImage.sprite.rect.size;
                timerImage.fillAmount = 1;

                // In Rollback the badge appears only if an ad is ready right now;
                // OnVideoAvailabilityChanged keeps it in step afterwards.
                adsGO.SetActive(AdsController.Instance.IsReady());
                break;

            case E_ActiveSkillStatus.Unavailable:
                image.enabled = false;

                timerText.gameObject.SetActive(false);
                timerImage.gameObject.SetActive(false);
                adsGO.SetActive(false);
                break;
        }
    }

    private void OnDurationTimerUpdate(float time, float totalTime)
    {
        // The fill is 1 minus the ratio, so time 3 of totalTime 10 gives 0.7, while the rollback
        // handler below uses the plain ratio and would give 0.3.
        timerImage.fillAmount = 1 - time / totalTime;
        timerText.text = time.ToTimeFormat();
    }

    private void OnRollbackTimerUpdate(float time, float totalTime)
    {
        timerImage.fillAmount = time / totalTime;
        timerText.text = time.ToTimeFormat();
    }

    private void OnVideoAvailabilityChanged(bool value)
    {
        // Availability changes outside Rollback are ignored, because every other status keeps the
        // badge hidden.
        if (activeSkill.Status == E_ActiveSkillStatus.Rollback)
        {
            adsGO.SetActive(value);
        }
    }

    public void OnClickButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");
        // Only Available and Rollback do anything; a click in Executing or Unavailable just plays
        // the sound.
        switch (activeSkill.Status)
        {
            case E_ActiveSkillStatus.Available:
                GameController.Instance.UseActiveSkill(activeSkill.id, false, false);
                break;
            case E_ActiveSkillStatus.Rollback:
                InterfaceController.Instance.ShowActiveSkillAdsWindow(activeSkill.id);
                break;
        }
    }
}
