/*
 * Fills a window that describes one building from a server building record and two clan lists,
 * then keeps a status line and a join button current. Show looks up the static Building asset by
 * the record's id. It fills the name, icon, stars, effects and owner, loads both clan lists into
 * the two right-hand tabs, and stores the record for UpdateData. While the window is enabled,
 * TimeManager calls UpdateData every second, and it picks the text or button from the current
 * siege state. Hide clears both click callbacks, so a caller has to assign them again each time
 * the window is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuildingInfoWindow : Window
{
    [SerializeField] private Image          iconImage;
    [SerializeField] private GameObject[]   starGOs;
    [SerializeField] private Text           nameText;
    [SerializeField] private Text           clanNameText;
    [SerializeField] private Text           effectsText;
    [SerializeField] private Text           joinText;
    [SerializeField] private Button         joinButton;
    [SerializeField] private UiTabs rightUiTabs;


    /// <summary>
    /// Kept from the last Show so that the per-second UpdateData can compare it with the siege's
    /// target building.
    /// </summary>
    private Response.Building   buildingResponse;


    public Action onClickCloseButton, onClickJoinButton;


    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable ties the refresh to the window being
        // active, so an inactive window stops reacting to ticks.
        TimeManager.onEverySecondUpdate += UpdateData;
    }

    void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= UpdateData;
    }


    public void Show(Response.Building buildingResponse, Response.ClanShort[] joinClans, Response.ClanShort[] historyClans, bool animation = true)
    {
        base.Show(animation);

        this.buildingResponse = buildingResponse;
        // GetBuilding indexes by id minus one, so the record's id must be at least 1 and no larger
        // than the number of configured buildings.
        Building    building = SingletonResources<DataCenter>.Instance.BuildingManager.GetBuilding(buildingResponse.id);

        // A null or empty owner name counts as no owner, but the owner_clan object itself must be
        // present because it is dereferenced here.
        if (string.IsNullOrEmpty(buildingResponse.owner_clan.name))
        {
            clanNameText.text = Localization.Instance.Get("building_owner_no");
            clanNameText.color = Color.white;
        }
        else
        {
            clanNameText.text = buildingResponse.owner_clan.name;
            // color_id indexes the configured clanColors array directly, so it must be a valid
            // index into that array.
            clanNameText.color = SingletonScriptableObject<GameConfig>.Instance.clanColors[buildingResponse.owner_clan.color_id];
        }

        nameText.text = Localization.Instance.Get("building_name_" + building.id);
        iconImage.sprite = Resources.Load<Sprite>("BuildingIcons/BuildingIcon_" + building.id);
        // Sizes the image to the sprite's own pixel rect so the icon shows at native size; this
        // needs the Resources load above to have found a sprite.
        iconImage.rectTransform.sizeDelta = iconImage.sprite.rect.size;

        // Activates the first 'stars' objects; e.g. stars = 2 with five star objects shows indices
        // 0 and 1 and hides 2 to 4.
        for (int i = 0; i < starGOs.Length; i++)
            starGOs[i].SetActive(i < building.buildingInfo.stars);

        // Cleared first because the loop below appends one localized line per effect.
        effectsText.text = null;
        foreach (var effect in building.buildingInfo.effects)
            effectsText.text += string.Format(Localization.Instance.Get("building_effect_" + effect.type), Mathf.Abs(effect.value * 100));


        // Tabs are initialised only on the first Show, and later calls reuse the same tab
        // contents.
        if (!rightUiTabs.IsInit)
        {
            rightUiTabs.Init();
        }
        

        // Rows are numbered from 1, e.g. the first clan becomes "1. Name" in its clan colour; tab
        // 0 gets the joined clans and tab 1 the history clans, and each tab is cast to the
        // text-table content type.
        UiTextCell.Data[]   data = new UiTextCell.Data[joinClans.Length];
        for (int i = 0;i < data.Length; i++)
        {
            data[i].text  = string.Format("{0}. {1}", i + 1, joinClans[i].name);
            data[i].color = SingletonScriptableObject<GameConfig>.Instance.clanColors[joinClans[i].color_id];
        }
        (rightUiTabs.TabContents[0] as UiTextTableTabContnent).SetData(data);


        // The same array variable is reused for the history list.
        data = new UiTextCell.Data[historyClans.Length];
        for (int i = 0; i < data.Length; i++)
        {
            data[i].text  = string.Format("{0}. {1}", i + 1, historyClans[i].name);
            data[i].color = SingletonScriptableObject<GameConfig>.Instance.clanColors[historyClans[i].color_id];
        }
        (rightUiTabs.TabContents[1] as UiTextTableTabContnent).SetData(data);


        // Refreshes the join status immediately instead of waiting for the first tick.
        UpdateData();
    }

    /// <summary>
    /// Picks one of five outcomes: no siege; preparing with no target chosen, where only a clan
    /// owner gets the join button; preparing against this building, which shows a countdown;
    /// preparing against another building; and any other status, shown as siege started.
    /// </summary>
    private void UpdateData()
    {
        Siege siege = SingletonResources<DataCenter>.Instance.SiegeManager.Siege;
        if (siege == null)
        {
            joinText.gameObject.SetActive(true);
            joinText.text  = Localization.Instance.Get("building_siege_none");
            joinButton.gameObject.SetActive(false);
        }
        else
        {
            if (siege.Status == E_SiegeStatus.PREPARE)
            {
                if (siege.Building == null)
                {
                    if (SingletonMonoBehaviour<ClanManager>.Instance.IsOwner)
                    {
                        joinText.gameObject.SetActive(false);
                        joinButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        joinText.gameObject.SetActive(true);
                        joinText.text = Localization.Instance.Get("building_member_join");
                        joinButton.gameObject.SetActive(false);
                    }
                }
                else if (siege.Building.id == buildingResponse.id)
                {
                    joinText.gameObject.SetActive(true);
                    // Remaining seconds from the current UTC time to StartTime, e.g. a start 90
                    // seconds away passes 90 to ToTimeFormat.
                    joinText.text       = string.Format(Localization.Instance.Get("building_curr_join"), siege.StartTime.Subtract(DateTime.UtcNow).TotalSeconds.ToTimeFormat());
                    joinButton.gameObject.SetActive(false);
                }
                else
                {
                    joinText.gameObject.SetActive(true);
                    joinText.text       = Localization.Instance.Get("building_other_join");
                    joinButton.gameObject.SetActive(false);
                }
            }
            else
            {
                joinText.gameObject.SetActive(true);
                joinText.text = Localization.Instance.Get("building_siege_start");
                joinButton.gameObject.SetActive(false);
            }
        }
    }


    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        // Callbacks are dropped on hide so a later Show does not fire handlers that an earlier
        // caller assigned.
        onClickCloseButton = null;
        onClickJoinButton = null;
    }

    public override void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        // The click sound plays whether or not a callback is set; the action runs only when one is
        // assigned.
        if(onClickCloseButton != null)
            onClickCloseButton();
    }

    public void OnClickJoinButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickJoinButton != null)
            onClickJoinButton();
    }
}
