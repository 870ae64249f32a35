/*
 * Shows the main clan panel: name, level, rating, held building, member count against capacity,
 * description and total rubies. The action buttons depend on whether the viewer owns the clan.
 * Show activates the panel and fills it through UpdateData, which can be called again to refresh
 * it. Click handlers play the click sound and invoke their callback if one is set; the control and
 * exit handlers first check for a running siege and show a message instead. Hide deactivates the
 * panel and clears all four callbacks, so they must be assigned again for the next opening.
 */
using System;
using static Response;
using UnityEngine;
using UnityEngine.UI;

public class UiClanPanel : MonoBehaviour
{
    public Action onClickLevelUpButton;

    public Action onClickContributionButton;

    public Action onClickControlButton;

    public Action onClickExitButton;

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Text levelText;

    [SerializeField]
    private Text ratingText;

    [SerializeField]
    private Text buildingText;

    [SerializeField]
    private Text membersText;

    [SerializeField]
    private Text descriptionText;

    [SerializeField]
    private Text totalRubiesText;

    [SerializeField]
    private Button levelUpButton;

    [SerializeField]
    private Text levelUpButtonText;

    [SerializeField]
    private Button controlButton;

    [SerializeField]
    private Button exitButton;

    public void Show(Clan clan, bool isOwner)
    {
        gameObject.SetActive(true);
        UpdateData(clan, isOwner);
    }

    public void UpdateData(Clan clan, bool isOwner)
    {
        nameText.text = clan.name;
        levelText.text = string.Format(Localization.Instance.Get("clan_level"), clan.level);
        ratingText.text = string.Format(Localization.Instance.Get("clan_rating2"), clan.rating);

        // A building id above zero names the held building through the key "building_name_" plus
        // the id, so id 3 looks up "building_name_3"; an id of zero or less shows the no-building
        // text.
        if (clan.building_id > 0)
        {
            buildingText.text = string.Format(Localization.Instance.Get("clan_building2"), Localization.Instance.Get("building_name_" + clan.building_id));
        }
        else
        {
            buildingText.text = Localization.Instance.Get("clan_building_no");
        }

        membersText.text = string.Format(Localization.Instance.Get("clan_members2"), clan.members_count, clan.place_max);
        descriptionText.text = clan.description;
        totalRubiesText.text = clan.total_rubies.ToDecimalDisplay();

        if (isOwner)
        {
            // A level-up cost of zero or less hides the level-up button. Otherwise the button
            // shows the cost and is enabled only when the clan's rubies cover it, so 500 rubies
            // against a cost of 800 leaves it disabled.
            if (clan.level_up_cost > 0)
            {
                levelUpButton.gameObject.SetActive(true);
                levelUpButton.interactable = clan.total_rubies >= clan.level_up_cost;
                levelUpButtonText.text = clan.level_up_cost.ToDecimalDisplay();
            }
            else
            {
                levelUpButton.gameObject.SetActive(false);
            }

            controlButton.gameObject.SetActive(true);
            exitButton.gameObject.SetActive(false);
        }
        else
        {
            // Non-owners get no level-up button but do get the exit button, which owners never
            // see.
            levelUpButton.gameObject.SetActive(false);
            controlButton.gameObject.SetActive(true);
            exitButton.gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);

        onClickLevelUpButton = null;
        onClickContributionButton = null;
        onClickControlButton = null;
        onClickExitButton = null;
    }

    public void OnClickLevelUpButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickLevelUpButton != null)
        {
            onClickLevelUpButton();
        }
    }

    public void OnClickContributionButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickContributionButton != null)
        {
            onClickContributionButton();
        }
    }

    public void OnClickControlButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        // Control and exit are refused with a message while a siege has status Start; level-up and
        // contribution have no such check.
        if (SingletonResources<DataCenter>.Instance.SiegeManager.Siege != null && SingletonResources<DataCenter>.Instance.SiegeManager.Siege.Status == E_SiegeStatus.Start)
        {
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide();
            };
            messageWindow.Show(Localization.Instance.Get("msg_siege_control"));
        }
        else
        {
            if (onClickControlButton != null)
            {
                onClickControlButton();
            }
        }
    }

    public void OnClickExitButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (SingletonResources<DataCenter>.Instance.SiegeManager.Siege != null && SingletonResources<DataCenter>.Instance.SiegeManager.Siege.Status == E_SiegeStatus.Start)
        {
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide();
            };
            messageWindow.Show(Localization.Instance.Get("msg_siege_control"));
        }
        else
        {
            if (onClickExitButton != null)
            {
                onClickExitButton();
            }
        }
    }
}
