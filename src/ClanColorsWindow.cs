/*
 * Shows a picker of clan colors: each button is bound to its index and config color, the chosen
 * index is tracked locally, and UpdateData redraws highlights, locks and the buy or select
 * controls whenever the choice changes. The window does no purchasing itself. Buy and Select hand
 * the chosen index to whatever handlers the opener assigned, and Hide drops those handlers so the
 * next Show starts with none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClanColorsWindow : Window
{
    public Action<int> onClickBuyButton;
    public Action<int> onClickSelectButton;
    public Action onClickCloseButton;

    [SerializeField]
    UiClanColorButton[] uiClanColorButtons;
    [SerializeField]
    Text crystalsPriceText;
    [SerializeField]
    Button buyButton;
    [SerializeField]
    Button selectButton;

    /// <summary>
    /// Index of the color being previewed, which is not necessarily the clan's saved color; it is
    /// also the index into uiClanColorButtons.
    /// </summary>
    int currClanColorId;

    public override void Show(bool animation = true)
    {
        base.Show(animation);

        // Assumes GameConfig.Instance.clanColors has at least as many entries as there are
        // buttons, since button i gets entry i.
        for (int i = 0; i < uiClanColorButtons.Length; i++)
        {
            uiClanColorButtons[i].onClickButton = OnClickClanColorButton;
            uiClanColorButtons[i].Set(i, GameConfig.Instance.clanColors[i]);
        }

        // Requires ClanManager.Instance.ClanMember to be set; the preview starts on the clan's
        // current color.
        currClanColorId = ClanManager.Instance.ClanMember.color_id;
        UpdateData();
    }

    public void UpdateData()
    {
        List<int> availableClanColorIds = ClanManager.Instance.AvailableClanColorIds;
        for (int i = 0; i < uiClanColorButtons.Length; i++)
        {
            uiClanColorButtons[i].SetActive(currClanColorId == i);
            uiClanColorButtons[i].SetOpen(availableClanColorIds.Contains(i));
        }

        // Example: saved color 2, available {0, 2}. Previewing 2 shows Select but disabled, and
        // previewing 0 shows Select enabled. Previewing 1 hides Select and shows the price, with
        // Buy enabled only when total_rubies is at least ClanColorPrice.
        if (availableClanColorIds.Contains(currClanColorId))
        {
            crystalsPriceText.gameObject.SetActive(false);
            buyButton.gameObject.SetActive(false);

            selectButton.gameObject.SetActive(true);
            selectButton.interactable = currClanColorId != ClanManager.Instance.ClanMember.color_id;
        }
        else
        {
            crystalsPriceText.gameObject.SetActive(true);
            crystalsPriceText.text = ClanManager.Instance.ClanColorPrice.ToDecimalDisplay();
            buyButton.gameObject.SetActive(true);
            buyButton.interactable = ClanManager.Instance.ClanMember.total_rubies >= ClanManager.Instance.ClanColorPrice;
            
            selectButton.gameObject.SetActive(false);
        }
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickBuyButton = null;
        onClickSelectButton = null;
        onClickCloseButton = null;
    }

    void OnClickClanColorButton(int clanColorId)
    {
        currClanColorId = clanColorId;
        UpdateData();
    }

    public void OnClickBuyButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickBuyButton != null)
            onClickBuyButton(currClanColorId);
    }

    public void OnClickSelectButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickSelectButton != null)
            onClickSelectButton(currClanColorId);
    }

    public override void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickCloseButton != null)
            onClickCloseButton();
    }
}
