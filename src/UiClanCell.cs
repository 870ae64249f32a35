/*
 * Draws one row of a clan list and forwards its button clicks with the row's clan id. SetClan must
 * run first, since the stored clan supplies the id each callback sends. Join controls follow
 * ClanManager, and the player may hold one application at a time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiClanCell : MonoBehaviour
{
    public Action<int> onClickCreatePretenderButton;
    public Action<int> onClickCancelPretenderButton;
    public Action<int> onClickInfoButton;

    [SerializeField]
    Text nameText;
    [SerializeField]
    Text levelText;
    [SerializeField]
    Text membersText;
    [SerializeField]
    Button createPretenderButton;
    [SerializeField]
    Button cancelPretenderButton;

    Response.Clan clan;

    public void SetClan(Response.Clan clan)
    {
        this.clan = clan;

        // Example: rating 3 and name Wolves display as "3. Wolves".
        nameText.text = clan.rating + ". " + clan.name;
        levelText.text = string.Format(Localization.Instance.Get("clan_level"), clan.level);
        membersText.text = string.Format(Localization.Instance.Get("clan_members_short"), clan.members_count, clan.place_max);

        if (ClanManager.Instance.ClanMember != null)
        {
            createPretenderButton.gameObject.SetActive(true);
            cancelPretenderButton.gameObject.SetActive(false);
            createPretenderButton.interactable = false;
        }
        else
        {
            // A pretender with id 0 or less counts as none. With an application to another clan,
            // Create is shown but disabled; for this clan only Cancel is shown.
            if (ClanManager.Instance.ClanPretender != null && ClanManager.Instance.ClanPretender.id > 0)
            {
                if (ClanManager.Instance.ClanPretender.id == clan.id)
                {
                    createPretenderButton.gameObject.SetActive(false);
                    cancelPretenderButton.gameObject.SetActive(true);
                }
                else
                {
                    createPretenderButton.gameObject.SetActive(true);
                    cancelPretenderButton.gameObject.SetActive(false);
                    createPretenderButton.interactable = false;
                }
            }
            else
            {
                // With no clan and no application, joining is allowed only for open clans.
                createPretenderButton.gameObject.SetActive(true);
                cancelPretenderButton.gameObject.SetActive(false);
                createPretenderButton.interactable = clan.is_open;
            }
        }
    }

    public void OnClickCreatePretenderButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickCreatePretenderButton != null)
            onClickCreatePretenderButton(clan.id);
    }

    public void OnClickCancelPretenderButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickCancelPretenderButton != null)
            onClickCancelPretenderButton(clan.id);
    }

    public void OnClickInfoButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickInfoButton != null)
            onClickInfoButton(clan.id);
    }

}
