/*
 * Panel for players without a clan: its create and search buttons play a click sound and call
 * their callbacks when set. Hide clears both callbacks, so any code that shows the panel again
 * must set them again.
 */
using System;

using UnityEngine;

public class UiWithoutClanContent : UiContent {
  public Action onClickCreateClanButton;
  public Action onClickSearchClanButton;

  public override void Hide() {
    base.Hide();

    onClickCreateClanButton = null;
    onClickSearchClanButton = null;
  }

  public void OnClickCreateClanButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");

    if (onClickCreateClanButton != null) {
      onClickCreateClanButton();
    }
  }

  public void OnClickSearchClanButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");

    if (onClickSearchClanButton != null) {
      onClickSearchClanButton();
    }
  }
}
