/*
 * Shows the clan map of buildings and handles joining a siege on one of them. Init loads the map
 * for the current language and binds each item to the building at the same index, with no flags.
 * The first Show fetches the building list, and SetData paints each item's owner flag and siege
 * marker; later Shows skip the fetch once the list is stored. Clicking an item fetches that
 * building's details into an info window. Its join button checks the clan's rubies, asks for
 * confirmation and then sends the join request.
 */
using static Response;
using UnityEngine;
using UnityEngine.UI;

public class UiMapTabContent : UiTabContent
{
    [SerializeField]
    private Image mapImage;

    [SerializeField]
    private UiMapItem[] uiMapItems;

    /// <summary>
    /// Holds the building list from the last successful fetch; it stays null until then, which is
    /// what makes Show fetch it.
    /// </summary>
    private Response.Building[] buildings;

    protected override void Init()
    {
        base.Init();
        // The sprite path ends with the language, so each language has its own map image under
        // Maps.
        mapImage.sprite = Resources.Load<Sprite>("Maps/Map_" + Localization.Instance.Language);

        for (int i = 0; i < SingletonResources<DataCenter>.Instance.BuildingManager.Buildings.Length; i++)
        {
            var building = SingletonResources<DataCenter>.Instance.BuildingManager.Buildings[i];
            uiMapItems[i].Set(building.id, false, false);
            uiMapItems[i].onClickButton = OnClickMapItemButton;
        }
    }

    private void OnClickMapItemButton(int buildingId)
    {
        var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show();

        NetworkController.Instance.ClansBuildingsGet(buildingId, (value) =>
        {
            loadingWindow.Hide();

            var buildingWindow = WindowManager.Instance.GetWindow<BuildingInfoWindow>();
            buildingWindow.onClickJoinButton = () =>
            {
                // Joining needs the clan's rubies to cover the building cost: 1000 rubies against
                // a cost of 800 asks for confirmation, while 500 against 800 shows the high-price
                // message instead.
                if (ClanManager.Instance.ClanMember.total_rubies >= value.building.cost)
                {
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide();
                        QueryBuildingJoin(value.building.id);
                    };
                    messageWindow.onClickCancelButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(string.Format(Localization.Instance.Get("msg_siege_join_q"), value.building.cost.ToDecimalDisplay()), true);
                }
                else
                {
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(string.Format(Localization.Instance.Get("msg_siege_high_price"), value.building.cost.ToDecimalDisplay()), true);
                }
            };
            buildingWindow.onClickCloseButton = () =>
            {
                buildingWindow.Hide(true);
            };
            buildingWindow.Show(value.building, value.join_clans, value.history_clans, true);
        }, (code, message) =>
        {
            loadingWindow.Hide();
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
    }
    public override void Show()
    {
        base.Show();

        if (buildings == null)
        {
            QueryClansGetList();
        }
    }

    private void SetData(Response.Building[] buildings)
    {
        this.buildings = buildings;
        var siege = SingletonResources<DataCenter>.Instance.SiegeManager.Siege;
        for (int i = 0; i < buildings.Length; i++)
        {
            // An owner clan id of zero or less means nobody holds the building, so no flag is
            // shown and the colour falls back to clanColors[0].
            var ownerClan = buildings[i].owner_clan.id > 0 ? buildings[i].owner_clan : null;
            // The joined marker is set only on the item whose building is the current siege's
            // building.
            uiMapItems[i].Set(buildings[i].id, siege != null && siege.Building != null && siege.Building.id == buildings[i].id, ownerClan != null, GameConfig.Instance.clanColors[ownerClan != null ? ownerClan.color_id : 0]);
        }
    }

    private void QueryClansGetList()
    {
        var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show();

        NetworkController.Instance.ClansBuildingsGetList((value) =>
        {
            loadingWindow.Hide();
            SetData(value);
        }, (code, message) =>
        {
            loadingWindow.Hide();
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
    }

    private void QueryBuildingJoin(int buildingId)
    {
        var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show();

        // The join request uses the current siege's id, so a siege must be set when this runs.
        NetworkController.Instance.ClansOwnerSiegeJoin(SingletonResources<DataCenter>.Instance.SiegeManager.Siege.Id, buildingId, () =>
        {
            loadingWindow.Hide();
            // After a successful join the local siege is cleared, and the clan scene reloads once
            // the player dismisses the confirmation message.
            SingletonResources<DataCenter>.Instance.SiegeManager.SetSiege(null);
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
                SceneController.Instance.LoadScene("Scenes/ClanScene");
            };
            messageWindow.Show(Localization.Instance.Get("msg_siege_join"), true);
        }, (code, message) =>
        {
            loadingWindow.Hide();
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
    }
}
