/*
 * Offers the offline gold reward with two choices, a plain collect and a double collect through
 * ads, and forwards each to its own callback. Show formats the reward amount and the localized
 * texts, and Hide clears both callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class OfflineBonusWindow : Window
{
  [SerializeField] Text rewardText;
  [SerializeField] Text descriptionText;
  [SerializeField] Text okButtonText;
  [SerializeField] Text adsButtonText;
  /// <summary>
  /// The window does not grant gold itself; both choices are left to the caller through these
  /// callbacks.
  /// </summary>
  public Action onClickOkButton;
  public Action onClickAdsButton;

  public void Show(double reward , bool animation = true)
  {
    base.Show (animation);
    rewardText.text = reward.ToDecimalDisplay();
    descriptionText.text = Localization.Instance.Get("msg_offline_bonus_desc");
    okButtonText.text = Localization.Instance.Get ("collect_gold");
    adsButtonText.text = Localization.Instance.Get ("collect_double_gold");
  }

  public override void Hide (bool animation = true)
  {
    base.Hide (animation);
    onClickAdsButton = null;
    onClickOkButton = null;
  }

  public void OnClickOkButton()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound ("Sounds/Click");
    if (onClickOkButton != null)
      onClickOkButton ();
  }

  public void OnClickAdsButton()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound ("Sounds/Click");
    if (onClickAdsButton != null)
      onClickAdsButton ();
  }
}
