/*
 * Edits a single text value. Show fills the field and sets its character limit, OK passes the
 * field's current text to the caller, and Hide clears both callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class InputWindow : Window
{
  [SerializeField] InputField inputField;
  public Action<string> onClickOkButton;
  public Action onClickCloseButton;

  public void Show(string text, int characterLimit = 0, bool animation = true)
  {
    base.Show (animation);
    inputField.text = text;
    // Unity's InputField treats a limit of 0 as no limit, and 0 is the default here.
    inputField.characterLimit = characterLimit;
  }

  public override void Hide (bool animation = true)
  {
    base.Hide (animation);
    onClickOkButton = null;
    onClickCloseButton = null;
  }

  public void OnClickOkButton()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound ("Sounds/Click");
    if (onClickOkButton != null)
      onClickOkButton (inputField.text);
  }

  public override void OnClickCloseButton ()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound ("Sounds/Click");
    if (onClickCloseButton != null)
      onClickCloseButton ();
  }
}
