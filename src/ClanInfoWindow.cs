/*
 * Fills a detail window from one clan record and sets its join controls from the player's clan
 * state in ClanManager. Texts come from localized format strings with the clan's fields inserted.
 * The Create and Cancel buttons raise handlers that take no arguments, so the opener must know
 * which clan was shown; Hide clears all three handlers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClanInfoWindow : Window
{
    public Action onClickCreatePretenderButton;
    public Action onClickCancelPretenderButton;
    public Action onClickCloseButton;

    [SerializeField]
    Text nameText;
    [SerializeField]
    Text openText;
    [SerializeField]
    Color openColor;
    [SerializeField]
    Color closeColor;
    [SerializeField]
    Text ownerText;
    [SerializeField]
    Text buildingText;
    [SerializeField]
    Text descriptionText;
    [SerializeField]
    Text ratingText;
    [SerializeField]
    Text membersText;
    [SerializeField]
    Text levelText;
    [SerializeField]
    Button createPretenderButton;
    [SerializeField]
    Button cancelPretenderButton;

    public void Show(Response.Clan clan, bool animation = true)
    {
        base.Show(animation);

        nameText.text = clan.name;
        if (clan.is_open)
        {
            openText.color = openColor;
            openText.text = Localization.Instance.Get("clan_open");
        }
        else
        {
            openText.color = closeColor;
            openText.text = Localization.Instance.Get("clan_close");
        }

        ownerText.text = string.Format(Localization.Instance.Get("clan_owner"), clan.owner);
        if (clan.building_id > 0)
        {
            // The building name key is built from the id, so building_id 3 looks up
            // building_name_3.
            buildingText.text = string.Format(Localization.Instance.Get("clan_building"), Localization.Instance.Get("building_name_" + clan.building_id));
        }
        else
        {
            buildingText.text = Localization.Instance.Get("clan_building_no");
        }
        descriptionText.text = clan.description;
        ratingText.text = string.Format(Localization.Instance.Get("clan_rating"), clan.rating);
        // members_count and place_max fill the first and second placeholders of clan_members.
        membersText.text = string.Format(Localization.Instance.Get("clan_members"), clan.members_count, clan.place_max);
        levelText.text = string.Format(Localization.Instance.Get("clan_level"), clan.level);

        // A player already in a clan sees Create but cannot press it.
        if (ClanManager.Instance.ClanMember != null)
        {
            createPretenderButton.gameObject.SetActive(true);
            createPretenderButton.interactable = false;
            cancelPretenderButton.gameObject.SetActive(false);
        }
        else
        {
            // With a pending application to this clan, only Cancel is shown. An application to a
            // different clan falls to the last branch, where Create is enabled for any open clan.
            if (ClanManager.Instance.ClanPretender != null && ClanManager.Instance.ClanPretender.id == clan.id)
            {
                createPretenderButton.gameObject.SetActive(false);
                cancelPretenderButton.gameObject.SetActive(true);

            }
            else
            {
                createPretenderButton.gameObject.SetActive(true);
                createPretenderButton.interactable = clan.is_open;
                cancelPretenderButton.gameObject.SetActive(false);
            }
        }
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickCreatePretenderButton = null;
        onClickCancelPretenderButton = null;
        onClickCloseButton = null;
    }

    public void OnClickCreatePretenderButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickCreatePretenderButton != null)
            onClickCreatePretenderButton();
    }

    public void OnClickCancelPretenderButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickCancelPretenderButton != null)
            onClickCancelPretenderButton();
    }

    public override void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickCloseButton != null)
            onClickCloseButton();
    }
}
