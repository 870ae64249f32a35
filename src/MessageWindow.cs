/*
 * Shared message box whose buttons depend on callbacks. Set onClickOkButton and/or
 * onClickCancelButton before Show, because Show displays only the buttons that have a callback.
 * Hide clears both callbacks, so each use must set them again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MessageWindow : Window
{
  [SerializeField] Text messageText;
  [SerializeField] Button okButton;
  [SerializeField] Button cancelButton;
  public Action onClickOkButton;
  public Action onClickCancelButton;

  public void Show(string messageText, bool animation = true)
  {
    base.Show (animation);
    // A button without a callback stays hidden; for example, setting only the OK callback gives a
    // one-button dialog.
    okButton.gameObject.SetActive (onClickOkButton != null);
    cancelButton.gameObject.SetActive (onClickCancelButton != null);
    this.messageText.text = messageText;
  }

  public override void Hide (bool animation = true)
  {
    base.Hide (animation);
    onClickCancelButton = null;
    onClickOkButton = null;
  }

  public void OnClickOkButton()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound ("Sounds/Click");
    if (onClickOkButton != null)
      onClickOkButton ();
  }

  public void OnClickCancelButton()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound ("Sounds/Click");
    if (onClickCancelButton != null)
      onClickCancelButton ();
  }
}
