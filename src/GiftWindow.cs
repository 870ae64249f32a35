/*
 * Shows a titled list of gifts with a get button, building one view per gift from a hidden
 * template. The single-gift overload wraps the gift in a one-element array. Each Show destroys the
 * views from the previous Show before building new ones. The get action goes to onClickGetButton,
 * which Hide clears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GiftWindow : Window
{
  [SerializeField] Text titleText;
  [SerializeField] UiGiftView uiGiftViewPrefab;
  [SerializeField] Text getButtonText;
  UiGiftView[] uiGiftViews;
  public Action onClickGetButton;

  public void Show(Gift gift, string title, bool animation = true)
  {
    Show(new Gift[] { gift }, title, animation);
  }

  public void Show(Gift[] gifts, string title, bool animation = true)
  {
    base.Show(animation);
    titleText.text = title;
    getButtonText.text = Localization.Instance.Get("get");
    uiGiftViewPrefab.gameObject.SetActive(false);
    // The old views are destroyed first, so repeated Shows do not pile up views under the same
    // parent.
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
    onClickGetButton = null;
  }

  public void OnClickGetButton()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
    if (onClickGetButton != null)
      onClickGetButton();
  }
}
