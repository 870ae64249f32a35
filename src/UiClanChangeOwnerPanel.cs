/*
 * Shows or hides its GameObject and, on a back click, plays the click sound and invokes the back
 * callback; Hide also clears that callback, so clicks after hiding invoke nothing.
 */
using UnityEngine;

public class UiClanChangeOwnerPanel : MonoBehaviour
{
    public System.Action onClickBackButton;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        onClickBackButton = null;
    }

    public void OnClickBackButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
        onClickBackButton?.Invoke();
    }
}
