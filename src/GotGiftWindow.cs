/*
 * Confirms gifts the player has received. The title and OK text are fixed localized strings, and
 * one view per gift is cloned from a hidden template, replacing the views from the previous Show.
 * A single gift is wrapped in a one-element array. Closing runs the base close handling, then
 * plays the sound and calls the caller's callback, which Hide clears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GotGiftWindow : Window
{
  [SerializeField] Text titleText;
  [SerializeField] UiGiftView uiGiftViewPrefab;
  [SerializeField] Text okButtonText;
  UiGiftView[] uiGiftViews;
  public Action onClickCloseButton;

  public void Show(Gift gift, bool animation = true)
  {
    Show(new Gift[] { gift }, animation);
  }

  public void Show(Gift[] gifts, bool animation = true)
  {
    base.Show(animation);
    titleText.text = Localization.Instance.Get("got_gift_title");
    okButtonText.text = Localization.Instance.Get("ok");
    uiGiftViewPrefab.gameObject.SetActive(false);
    if (uiGiftViews != null && uiGiftViews.Length > 0)
    {
      for (int i = 0; i < uiGiftViews.Length; i++)
      {
        Destroy(uiGiftViews[i].gameObject);
      }
    }
    uiGiftViews = new UiGiftView[gifts.Length];
    for (int i = 0; i < uiGiftViews.Length; i++)
    {
      uiGiftViews[i] = Instantiate(uiGiftViewPrefab, uiGiftViewPrefab.transform.parent);
      uiGiftViews[i].gameObject.SetActive(true);
      uiGiftViews[i].Init(gifts[i]);
    }
  }

  public override void Hide(bool animation = true)
  {
    base.Hide(animation);
    onClickCloseButton = null;
  }

  public override void OnClickCloseButton()
  {
    // Unlike the other windows here, this one also calls the base close handler, and it does so
    // before the click sound.
    base.OnClickCloseButton();
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
    if (onClickCloseButton != null)
      onClickCloseButton();
  }
}
