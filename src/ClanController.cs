/*
 * Drives the clan scene on startup. It readies the chat tabs, then runs a coroutine that, behind a
 * loading window, fills ClanManager and the siege manager from the server one request at a time,
 * and initializes the page tabs only after that. The order matters because the pretender request
 * is made only once the membership result says the player has no clan. It also offers scene exits,
 * either into a dungeon after resetting the dungeon run state or back to the game scene.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class ClanController : SingletonMonoBehaviour<ClanController>
{
    [SerializeField]
    UiTabs pageUiTabs;
    public UiTabs PageUiTabs { get { return pageUiTabs; } }

    [SerializeField]
    UiTabs chatUiTabs;

    protected override void Awake()
    {
        base.Awake();

        // The stored crypto key is applied here only when no SceneController exists.
        if (SceneController.Instance == null)
        {
            CryptoController.ApplyPrefsCryptoKey();
        }
    }

    void Start()
    {
        chatUiTabs.Init();
        ChatController.Instance.Init();

        StartCoroutine(NetworkProcess());
    }

    IEnumerator NetworkProcess()
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);

        // A clan id of 0 or less in the reply means the player belongs to no clan, so membership
        // and ownership are cleared.
        UnityWebRequest request = NetworkController.Instance.ClansMembersGetClan((Response.ClansMembersGetClanData value) =>
        {
            if (value.clan.id > 0)
            {
                ClanManager.Instance.IsOwner = value.is_owner;
                ClanManager.Instance.SetClanMember(value.clan);
            }
            else
            {
                ClanManager.Instance.IsOwner = false;
                ClanManager.Instance.SetClanMember(null);
            }
        }, null);

        // Polls each frame until the request finishes, then waits one more frame before the result
        // is read.
        while (!request.isDone)
            yield return null;
        yield return null;

        if (ClanManager.Instance.ClanMember == null)
        {
            request = NetworkController.Instance.ClansPretendersGet((Response.Clan value) =>
            {
                if (value.id > 0)
                {
                    ClanManager.Instance.SetClanPretender(value);
                }
                else
                {
                    ClanManager.Instance.SetClanPretender(null);
                }
            }, null);

            while (!request.isDone)
                yield return null;
            yield return null;
        }
        else
        {
            ClanManager.Instance.SetClanPretender(null);
        }

        // The siege is fetched only when none is cached yet.
        if (DataCenter.Instance.SiegeManager.Siege == null)
        {
            request = NetworkController.Instance.ClansMembersSiegeGetCurrent((Response.Siege value) =>
            {
                if (value.id > 0)
                {
                    DataCenter.Instance.SiegeManager.SetSiege(new Siege(value));
                }
                else
                {
                    DataCenter.Instance.SiegeManager.SetSiege(null);
                }
            }, null);

            while (!request.isDone)
                yield return null;
            yield return null;
        }

        loadingWindow.Hide(false);
        // Page tabs are initialized only after all clan data is in place.
        pageUiTabs.Init();

        yield break;
    }

    public void StartDungeon(int id)
    {
        DungeonManager.CurrentDungeonId = id;
        // Example: with dungeonWaitTime 60, this stores the tick count of the current UTC time
        // plus 60 seconds.
        DungeonManager.RollbackDateTime = DateTime.UtcNow.AddSeconds(GameConfig.Instance.dungeonWaitTime).Ticks;
        DungeonManager.AdsUsedCount = 0;
        Statistics.DungeonCount++;

        SceneController.Instance.LoadScene("Scenes/DungeonScene", true, false);
    }

    public void OnClickHomeButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");
        SceneController.Instance.LoadScene("Scenes/GameScene", true, false);
    }
}
