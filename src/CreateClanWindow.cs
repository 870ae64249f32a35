/*
 * Prepares the clan creation form from config: the name length limit, the price text, and a Create
 * button enabled only when the player's crystals cover the price. Create hands the typed name,
 * unchecked and possibly empty, to the opener's handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CreateClanWindow : Window
{
    public Action<string> onClickCreateButton;
    public Action onClickCloseButton;

    [SerializeField]
    Text infoText;
    [SerializeField]
    Text crystalsPriceText;
    [SerializeField]
    Button createButton;
    [SerializeField]
    InputField inputField;

    public override void Show(bool animation = true)
    {
        base.Show(animation);

        inputField.characterLimit = (int)GameConfig.Instance.clanNameCharacterLimit;
        infoText.text = string.Format(Localization.Instance.Get("clan_create_info"), GameConfig.Instance.clanCreatePrice);
        crystalsPriceText.text = GameConfig.Instance.clanCreatePrice.ToString();
        // This is set only when the window opens and is not rechecked if crystals change while it
        // is open.
        createButton.interactable = DataCenter.Instance.Crystals >= (int)GameConfig.Instance.clanCreatePrice;
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickCreateButton = null;
        onClickCloseButton = null;
    }

    public void OnClickCreateButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickCreateButton != null)
            onClickCreateButton(inputField.text);
    }

    public override void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickCloseButton != null)
            onClickCloseButton();
    }
}
