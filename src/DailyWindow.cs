/*
 * Hosts a tabbed daily panel and chooses the opening tab on each Show from two game controller
 * checks. It hides itself without animation when the app is paused, and Hide clears the close
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyWindow : Window
{
  [SerializeField] UiTabs uiTabs;
  public Action onClickCloseButton;

  public UiTabs UiTabs
  {
    get
    {
      return uiTabs;
    }
  }

  private void OnApplicationPause (bool isPause)
  {
    if (isPause)
      Hide (false);
  }

  public override void Show(bool animation = true)
  {
    base.Show (animation);
    // The activity bonus takes priority. Tab 1 opens only when the daily reward alone is pending;
    // every other case opens tab 0.
    if (GameController.Instance.CheckActivityBonus ())
      uiTabs.SetActiveTabIndex (0);
    else if (GameController.Instance.CheckDailyReward ())
      uiTabs.SetActiveTabIndex (1);
    else
      uiTabs.SetActiveTabIndex (0);
  }

  public override void Hide (bool animation = true)
  {
    base.Hide (animation);
    onClickCloseButton = null;
  }

  public override void OnClickCloseButton ()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound ("Sounds/Click");
    if (onClickCloseButton != null)
      onClickCloseButton ();
  }
}
