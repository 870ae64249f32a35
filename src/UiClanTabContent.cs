/*
 * Fills the clan tab with one of two sub-contents, depending on whether the player belongs to a
 * clan. Show hides both first and then shows the matching one, so only one is visible after each
 * Show. For a player without a clan, the create button opens a create-clan window whose request,
 * on success, deducts the creation price and reloads the clan scene; the search button switches
 * the page to the tab at index 1.
 */
using UnityEngine;

public class UiClanTabContent : UiTabContent
{
    [SerializeField]
    private UiWithoutClanContent uiWithoutClanContent;

    [SerializeField]
    private UiClanContent uiClanContent;

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    protected override void Init()
    {
        base.Init();
    }

    public override void Show()
    {
        base.Show();
        uiWithoutClanContent.Hide();
        uiClanContent.Hide();
        if (ClanManager.Instance.IsClanMember)
        {
            ShowClanContent();
        }
        else
        {
            ShowWithoutClanContent();
        }
    }

    private void ShowWithoutClanContent()
    {
        uiWithoutClanContent.onClickCreateClanButton = () =>
        {
            var createClanWindow = WindowManager.Instance.GetWindow<CreateClanWindow>();
            createClanWindow.onClickCreateButton = (clanName) =>
            {
                var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                loadingWindow.Show();

                // On success the configured creation price is subtracted from the local crystal
                // count and PlayerPrefs is saved before the clan scene loads. On failure the
                // loading window closes and the error text is looked up by code, so code 5 uses
                // "error_5".
                NetworkController.Instance.ClansCreate(clanName, string.Empty, () =>
                {
                    SingletonResources<DataCenter>.Instance.Crystals -= (int)GameConfig.Instance.clanCreatePrice;
                    PlayerPrefs.Save();
                    SceneController.Instance.LoadScene("Scenes/ClanScene");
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
            };

            createClanWindow.onClickCloseButton = () =>
            {
                createClanWindow.Hide(true);
            };

            createClanWindow.Show(true);
        };

        uiWithoutClanContent.onClickSearchClanButton = () =>
        {
            ClanController.Instance.PageUiTabs.SetActiveTabIndex(1);
        };

        uiWithoutClanContent.Show();
    }

    private void ShowClanContent()
    {
        uiClanContent.Show();
    }
}
