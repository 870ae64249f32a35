/*
 * Runs the clan control panel. It shows the clan description and exactly one of the open or close
 * buttons, depending on whether the clan is open, and passes button presses on to callbacks set by
 * whoever opens the panel. Show activates the panel and fills it through UpdateData, which can be
 * called again while the panel is visible to refresh it. Each click handler plays the click sound
 * and then invokes its callback only if one is set. Hide deactivates the panel and clears every
 * callback, so the caller has to assign them again for the next opening.
 */
using System;
using static Response;
using UnityEngine;
using UnityEngine.UI;

public class UiClanControlPanel : MonoBehaviour
{
    public Action onClickEditDescriptionButton;

    public Action onClickEditClanColorButton;

    /// <summary>
    /// The open and close buttons share this callback: OnClickOpenButton passes true and
    /// OnClickCloseButton passes false.
    /// </summary>
    public Action<bool> onClickOpenButton;

    public Action onClickEditClanMessageButton;

    public Action onClickDismissClanButton;

    public Action onClickChangeOwnerButton;

    public Action onClickBackButton;

    [SerializeField]
    private Text descriptionText;

    [SerializeField]
    private Button openButton;

    [SerializeField]
    private Button closeButton;

    public void Show(Clan clan)
    {
        gameObject.SetActive(true);
        UpdateData(clan);
    }

    public void UpdateData(Clan clan)
    {
        descriptionText.text = clan.description;

        // An open clan offers the close button and a closed clan offers the open button, so only
        // one of the pair is visible after this call.
        if (clan.is_open)
        {
            openButton.gameObject.SetActive(false);
            closeButton.gameObject.SetActive(true);
        }
        else
        {
            openButton.gameObject.SetActive(true);
            closeButton.gameObject.SetActive(false);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);

        // Clearing the callbacks here stops handlers from a previous opening from firing once the
        // panel is shown again.
        onClickEditDescriptionButton = null;
        onClickEditClanColorButton = null;
        onClickOpenButton = null;
        onClickEditClanMessageButton = null;
        onClickDismissClanButton = null;
        onClickChangeOwnerButton = null;
        onClickBackButton = null;
    }

    public void OnClickEditDescriptionButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickEditDescriptionButton != null)
        {
            onClickEditDescriptionButton();
        }
    }

    public void OnClickEditClanColorButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickEditClanColorButton != null)
        {
            onClickEditClanColorButton();
        }
    }

    public void OnClickOpenButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickOpenButton != null)
        {
            onClickOpenButton(true);
        }
    }

    public void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickOpenButton != null)
        {
            onClickOpenButton(false);
        }
    }

    public void OnClickEditClanMessageButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickEditClanMessageButton != null)
        {
            onClickEditClanMessageButton();
        }
    }

    public void OnClickDismissClanButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickDismissClanButton != null)
        {
            onClickDismissClanButton();
        }
    }

    public void OnClickChangeOwnerButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickChangeOwnerButton != null)
        {
            onClickChangeOwnerButton();
        }
    }

    public void OnClickBackButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickBackButton != null)
        {
            onClickBackButton();
        }
    }
}
