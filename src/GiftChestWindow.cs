/*
 * Shows one gift inside a chest that drops and opens after the window's show animation, then
 * reveals the reward text and the get button. Show sets the title and the reward icon and text
 * from the gift's currency, and hides the chest, text and button until the animations run.
 * Claiming goes through onClickGetButton, which Hide clears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GiftChestWindow : Window
{
  [SerializeField] Text titleText;
  [SerializeField] UiChest uiChest;
  [SerializeField] Image rewardImage;
  [SerializeField] Text rewardText;
  [SerializeField] Button getButton;
  public Action onClickGetButton;

  public void Show(Gift gift, string title, bool animation = true)
  {
    base.Show(animation);
    titleText.text = title;
    // The currency enum is cast to its number for both the icon path and the localization key; for
    // example, value 2 loads "GiftIcons/GiftIcon_2".
    rewardImage.sprite = Resources.Load<Sprite>("GiftIcons/GiftIcon_" + (int)gift.currency);
    rewardText.text = string.Format(Localization.Instance.Get("gift_currency_"+(int)gift.currency), gift.GetValueDisplay());
    uiChest.gameObject.SetActive(false);
    uiChest.Init(0);
    // The chest is not clickable, so only DropAndOpen opens it.
    uiChest.Interactable = false;
    uiChest.onEndOpenAnimation = OnEndOpenChestAnimation;
    rewardText.gameObject.SetActive(false);
    getButton.gameObject.SetActive(false);
  }

  public override void OnEndShowAnimation ()
  {
    base.OnEndShowAnimation ();
    Debug.Log ("OnEndShowAnimation");
    uiChest.gameObject.SetActive (true);
    uiChest.DropAndOpen (null);
  }

  public override void Hide (bool animation = true)
  {
    base.Hide (animation);
    onClickGetButton = null;
  }

  void OnEndOpenChestAnimation()
  {
    Debug.Log ("OnEndOpenChestAnimation");
    rewardText.gameObject.SetActive(true);
    getButton.gameObject.SetActive(true);
  }

  public void OnClickGetButton()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
    if (onClickGetButton != null)
      onClickGetButton();
  }
}
