/*
 * Shows a paged list of top clans fetched from the network, using a fixed set of uiClanCellMax
 * cells cloned from a prefab. The first Show opens the page holding the player's pretender clan,
 * found by its rating, or page one if there is none; later Shows keep the loaded data. Page
 * buttons request the matching slice of clans. Each cell's create, cancel and info buttons call
 * the pretender requests or open a clan info window. A loading window covers every request, errors
 * show a localized message, and a successful pretender change reloads the clan scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiTopClanTabContent : UiTabContent {
  [SerializeField]
  private ScrollRect scrollRect;
  [SerializeField]
  private UiClanCell uiClanCellPrefab;
  [SerializeField]
  private UiPageNumbers uiPageNumbers;
  [SerializeField]
  private int uiClanCellMax;

  private UiClanCell[] uiClanCells;
  /// <summary>
  /// Last loaded page; null until the first response, which is how SetData knows to set up the page
  /// numbers.
  /// </summary>
  private Response.ClansListData clansListData;

  /// <summary>
  /// Page to select when the first data arrives; stays 1 when there is no pretender clan.
  /// </summary>
  private int pretenderPageNumber = 1;

  protected override void Init() {
    base.Init();

    uiClanCells = new UiClanCell[uiClanCellMax];

    for (int i = 0; i < uiClanCells.Length; i++) {
      // Clones go under the prefab's parent, then the prefab itself is destroyed, so only the
      // clones remain in the list.
      uiClanCells[i] = Instantiate<UiClanCell>(uiClanCellPrefab, uiClanCellPrefab.transform.parent);
      uiClanCells[i].onClickCreatePretenderButton = OnClickClanCreatePretenderButton;
      uiClanCells[i].onClickCancelPretenderButton = OnClickClanCancelPretenderButton;
      uiClanCells[i].onClickInfoButton = OnClickClanInfoButton;
      uiClanCells[i].gameObject.SetActive(false);
    }
    
    Destroy(uiClanCellPrefab.gameObject);

    uiPageNumbers.Init();
    uiPageNumbers.onClickButton = OnClickPageNumberButton;
  }

  /// <summary>
  /// Prefers the pretender clan over a list entry with the same id; returns null if the id is in
  /// neither.
  /// </summary>
  private Response.Clan GetClan(int clanId) {
    if (SingletonMonoBehaviour<ClanManager>.Instance.ClanPretender != null &&
        SingletonMonoBehaviour<ClanManager>.Instance.ClanPretender.id == clanId) {
      return SingletonMonoBehaviour<ClanManager>.Instance.ClanPretender;
    }

    for (int i = 0; i < clansListData.clans.Length; i++) {
      if (clansListData.clans[i].id == clanId) {
        return clansListData.clans[i];
      }
    }

    return null;
  }

  private void OnClickPageNumberButton(int pageNumber) {
    uiPageNumbers.SetCurrentPageNumber(pageNumber);
    // Page numbers start at 1: page 3 with 20 cells per page asks for 20 clans from index 40.
    QueryClansGetList((uiPageNumbers.CurrentPageNumber - 1) * uiClanCellMax, uiClanCellMax);
  }

  private void OnClickClanCreatePretenderButton(int clanId) {
    Debug.Log("OnClickClanCreatePretenderButton: " + clanId);

    LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
    loadingWindow.Show(false);
    SingletonMonoBehaviour<NetworkController>.Instance.ClansPretendersCreate(
      clanId,
      () => {
        loadingWindow.Hide(false);
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () => {
          messageWindow.Hide(true);
          // After a successful request, confirming reloads the clan scene.
          SceneController.Instance.LoadScene("Scenes/ClanScene");
        };
        messageWindow.Show(Localization.Instance.Get("msg_clan_pretender_create"), true);
      },
      (code, message) => {
        loadingWindow.Hide(false);
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () => {
          messageWindow.Hide(true);
        };
        // Error text is looked up by the server code, e.g. code 404 reads key "error_404".
        messageWindow.Show(Localization.Instance.Get("error_" + code), true);
      });
  }

  private void OnClickClanCancelPretenderButton(int clanId) {
    Debug.Log("OnClickClanCancelPretenderButton: " + clanId);

    // Only the clan the player is pretending to can be cancelled; any other id returns without a
    // request.
    if (SingletonMonoBehaviour<ClanManager>.Instance.ClanPretender.id != clanId) {
      return;
    }

    LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
    loadingWindow.Show(false);
    SingletonMonoBehaviour<NetworkController>.Instance.ClansPretendersCancel(
      () => {
        loadingWindow.Hide(false);
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () => {
          messageWindow.Hide(true);
          SceneController.Instance.LoadScene("Scenes/ClanScene");
        };
        messageWindow.Show(Localization.Instance.Get("msg_clan_pretender_cancel"), true);
      },
      (code, message) => {
        loadingWindow.Hide(false);
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () => {
          messageWindow.Hide(true);
        };
        messageWindow.Show(Localization.Instance.Get("error_" + code), true);
      });
  }

  private void OnClickClanInfoButton(int clanId) {
    Debug.Log("OnClickClanInfoButton: " + clanId);

    ClanInfoWindow clanInfoWindow = WindowManager.Instance.GetWindow<ClanInfoWindow>();
    clanInfoWindow.onClickCloseButton = () => {
      clanInfoWindow.Hide(true);
    };
    // The info window's pretender buttons call the same handlers as the cell buttons, with this
    // clan's id captured.
    clanInfoWindow.onClickCreatePretenderButton = () => {
      OnClickClanCreatePretenderButton(clanId);
    };
    clanInfoWindow.onClickCancelPretenderButton = () => {
      OnClickClanCancelPretenderButton(clanId);
    };
    clanInfoWindow.Show(GetClan(clanId), true);
  }

  public override void Show() {
    base.Show();

    // Data is fetched only on the first Show; later Shows keep the last loaded page.
    if (clansListData != null) {
      return;
    }

    if (SingletonMonoBehaviour<ClanManager>.Instance.ClanPretender != null) {
      // Rating is treated as a 1-based rank: rating 45 with 20 cells gives ceil(45/20) = page 3,
      // asking from index 40.
      pretenderPageNumber = Mathf.CeilToInt((float)SingletonMonoBehaviour<ClanManager>.Instance.ClanPretender.rating / (float)uiClanCellMax);
      QueryClansGetList((pretenderPageNumber - 1) * uiClanCellMax, uiClanCellMax);
    } else {
      QueryClansGetList(0, uiClanCellMax);
    }
  }

  private void SetData(Response.ClansListData value) {
    // Page numbers are set up only from the first response's total count; later responses leave
    // them as they are.
    if (clansListData == null) {
      uiPageNumbers.InitData(value.total_count, uiClanCellMax);
      uiPageNumbers.SetCurrentPageNumber(pretenderPageNumber);
    }

    clansListData = value;

    // Cells beyond the returned clans are hidden, so a short last page shows only its own clans.
    for (int i = 0; i < uiClanCells.Length; i++) {
      if (clansListData.clans.Length > i) {
        uiClanCells[i].SetClan(clansListData.clans[i]);
        uiClanCells[i].gameObject.SetActive(true);
      } else {
        uiClanCells[i].gameObject.SetActive(false);
      }
    }
  }

  private void QueryClansGetList(int startIndex, int count) {
    LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
    loadingWindow.Show(false);
    SingletonMonoBehaviour<NetworkController>.Instance.ClansGetList(
      startIndex,
      count,
      (value) => {
        SetData(value);
        loadingWindow.Hide(false);
      },
      (code, message) => {
        loadingWindow.Hide(false);
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () => {
          messageWindow.Hide(true);
        };
        messageWindow.Show(Localization.Instance.Get("error_" + code), true);
      });
  }
}
