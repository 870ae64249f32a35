/*
 * Drives the clan screen, which has three mutually exclusive views: the clan panel, the owner
 * control panel and the change-owner panel. They all share one pool of member cells. On the first
 * Show, a coroutine fetches the member list from the server, and the pretender list too when the
 * player is the owner, then builds the cells once and opens the clan panel. Each view re-wires the
 * shared cells' callbacks and cell type before showing its panel. Every server action follows the
 * same sequence: confirm, show the loading window, call NetworkController, then on success patch
 * the cached lists or ClanManager data (or reload ClanScene), and on failure show a localized
 * error.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Response;

public class UiClanContent : UiContent
{
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private UiClanMemberCell uiClanMemberCellPrefab;
    [SerializeField] private UiClanPanel uiClanPanel;
    [SerializeField] private UiClanControlPanel uiClanControlPanel;
    [SerializeField] private UiClanChangeOwnerPanel uiClanChangeOwnerPanel;

    /// <summary>
    /// Pooled cells laid out with pretenders first and clan members after them: with 2 pretenders,
    /// cells 0–1 show pretenders and the member at list index i sits in cell i + 2. Stays null
    /// until the first fetch completes.
    /// </summary>
    private UiClanMemberCell[] uiClanMemberCells;
    /// <summary>
    /// Pending join requests. This list is only filled from the server when the player is the clan
    /// owner; otherwise it stays empty, so members start at cell 0.
    /// </summary>
    private List<Response.ClanMember> pretenders = new List<Response.ClanMember>();
    /// <summary>
    /// Current clan members as last fetched, then kept in sync locally by the accept and kick
    /// handlers.
    /// </summary>
    private List<Response.ClanMember> clanMembers = new List<Response.ClanMember>();

    public override void Show()
    {
        base.Show();
        // A null pool means the data has never been loaded, so the first Show fetches the lists
        // and later Shows reuse the cached lists and cells without refetching.
        if (uiClanMemberCells == null)
        {
            // The template is deactivated before cloning so that Instantiate produces inactive
            // copies; UpdateClanMemberCells later activates only the slots it fills.
            uiClanMemberCellPrefab.gameObject.SetActive(false);
            StartCoroutine(NetworkProcess());
        }
        else
        {
            // The cells already exist, so the screen returns straight to the clan panel view.
            ShowClanPanel();
        }
    }

    public override void Hide()
    {
        base.Hide();
    }

    void InitClanMemberCells()
    {
        // The pool is sized to the counts at fetch time, for example 2 pretenders + 5 members = 7
        // cells. Accepting a pretender moves it between the lists without changing the total, and
        // cancelling or kicking only shrinks it, so the pool never needs to grow.
        uiClanMemberCells = new UiClanMemberCell[pretenders.Count + clanMembers.Count];
        for (int i = 0; i < uiClanMemberCells.Length; ++i)
        {
            uiClanMemberCells[i] = Instantiate(uiClanMemberCellPrefab, uiClanMemberCellPrefab.transform.parent);
        }
        // The template is destroyed after cloning, so this method can run only once; Show depends
        // on uiClanMemberCells being non-null afterwards to avoid calling it again.
        Destroy(uiClanMemberCellPrefab.gameObject);
    }

    /// <summary>
    /// Rebinds the pool to the current lists. Pretender cells get their data, accept/cancel
    /// callbacks and Pretender type. Member cells only get their data; their callbacks and type are
    /// left to whichever Show… view method runs next.
    /// </summary>
    void UpdateClanMemberCells()
    {
        for (int i = 0; i < pretenders.Count; ++i)
        {
            uiClanMemberCells[i].gameObject.SetActive(true);
            uiClanMemberCells[i].Set(pretenders[i]);
            uiClanMemberCells[i].onClickButton = OnClickPretendersAcceptButton;
            uiClanMemberCells[i].onClickCancelButton = OnClickPretendersCancelButton;
            uiClanMemberCells[i].SetCellType(UiClanMemberCell.E_CellType.Pretender);
        }

        for (int i = 0; i < clanMembers.Count; ++i)
        {
            uiClanMemberCells[i + pretenders.Count].gameObject.SetActive(true);
            uiClanMemberCells[i + pretenders.Count].Set(clanMembers[i]);
        }

        // Hides the slots freed by cancels or kicks. For example, a pool of 7 with 1 pretender and
        // 5 members hides cell 6.
        for (int i = clanMembers.Count + pretenders.Count; i < uiClanMemberCells.Length; ++i)
        {
            uiClanMemberCells[i].gameObject.SetActive(false);
        }
    }

    void HideAllPanel()
    {
        uiClanPanel.Hide();
        uiClanControlPanel.Hide();
        uiClanChangeOwnerPanel.Hide();
    }

    /// <summary>
    /// Returns to the default view. It re-activates every pretender cell and member cell, because
    /// the other two views hide pretender cells and the player's own cell. It then hands the clan
    /// panel its callbacks and the clan data.
    /// </summary>
    void ShowClanPanel()
    {
        HideAllPanel();
        for (int i = 0; i < pretenders.Count; ++i)
        {
            uiClanMemberCells[i].gameObject.SetActive(true);
        }
        for (int i = 0; i < clanMembers.Count; ++i)
        {
            uiClanMemberCells[i + pretenders.Count].gameObject.SetActive(true);
            // Member cells are reset here because UpdateClanMemberCells leaves old callbacks and
            // types on them. For example, after an accept, a slot that held a pretender now holds
            // a member but still carries the pretender callbacks until this loop clears them.
            uiClanMemberCells[i + pretenders.Count].onClickButton = null;
            uiClanMemberCells[i + pretenders.Count].onClickCancelButton = null;
            uiClanMemberCells[i + pretenders.Count].SetCellType(UiClanMemberCell.E_CellType.Normal);
        }
        uiClanPanel.onClickLevelUpButton = OnClickLevelUpButton;
        uiClanPanel.onClickContributionButton = OnClickContributionButton;
        uiClanPanel.onClickExitButton = OnClickClanExitButton;
        uiClanPanel.onClickControlButton = () => { ShowClanControlPanel(); };
        // IsOwner is passed along so the panel can decide what to offer; the control-panel path
        // opens only through the onClickControlButton callback wired above.
        uiClanPanel.Show(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember, SingletonMonoBehaviour<ClanManager>.Instance.IsOwner);
    }

    /// <summary>
    /// The owner control view hides all pretender cells and turns every other member's cell into a
    /// Control cell, with kicking wired to the cell's cancel button.
    /// </summary>
    void ShowClanControlPanel()
    {
        HideAllPanel();
        for (int i = 0; i < pretenders.Count; ++i)
        {
            uiClanMemberCells[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < clanMembers.Count; ++i)
        {
            // The player's own entry is found by comparing member ids with User.Id and hidden, so
            // it can't be targeted; ShowClanPanel re-activates it later.
            if (clanMembers[i].id == User.Id)
            {
                uiClanMemberCells[i + pretenders.Count].gameObject.SetActive(false);
            }
            else
            {
                uiClanMemberCells[i + pretenders.Count].onClickButton = null;
                // The kick callback is wired to the cell's cancel button, and the main button is
                // cleared so that callbacks from the previous view can't fire.
                uiClanMemberCells[i + pretenders.Count].onClickCancelButton = OnClickClansOwnerMembersKick;
                uiClanMemberCells[i + pretenders.Count].SetCellType(UiClanMemberCell.E_CellType.Control);
            }
        }
        uiClanControlPanel.onClickEditDescriptionButton = OnClickEditDescriptionButton;
        uiClanControlPanel.onClickEditClanColorButton = OnClickEditClanColorButton;
        uiClanControlPanel.onClickOpenButton = OnClickOpenButton;
        uiClanControlPanel.onClickEditClanMessageButton = OnClickEditClanMessageButton;
        uiClanControlPanel.onClickDismissClanButton = OnClickDismissClanButton;
        uiClanControlPanel.onClickChangeOwnerButton = () => { ShowClanChangeOwnerPanel(); };
        uiClanControlPanel.onClickBackButton = () => { ShowClanPanel(); };
        uiClanControlPanel.Show(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember);
    }

    /// <summary>
    /// The change-owner view uses the same filtering as the control view, but the main button now
    /// triggers an ownership transfer and the cancel button is cleared. Its back button returns to
    /// the control view, not to the clan panel.
    /// </summary>
    void ShowClanChangeOwnerPanel()
    {
        HideAllPanel();
        for (int i = 0; i < pretenders.Count; ++i)
        {
            uiClanMemberCells[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < clanMembers.Count; ++i)
        {
            if (clanMembers[i].id == User.Id)
            {
                uiClanMemberCells[i + pretenders.Count].gameObject.SetActive(false);
            }
            else
            {
                uiClanMemberCells[i + pretenders.Count].onClickButton = OnClickClansOwnerChange;
                uiClanMemberCells[i + pretenders.Count].onClickCancelButton = null;
                uiClanMemberCells[i + pretenders.Count].SetCellType(UiClanMemberCell.E_CellType.ChangeOwner);
            }
        }
        uiClanChangeOwnerPanel.onClickBackButton = () => { ShowClanControlPanel(); };
        uiClanChangeOwnerPanel.Show();
    }

    /// <summary>
    /// Loads the data behind the first Show. It polls each request's isDone once per frame, then
    /// lets one more frame pass before continuing. The lists are replaced with copies inside the
    /// request callbacks.
    /// </summary>
    System.Collections.IEnumerator NetworkProcess()
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        var request = SingletonMonoBehaviour<NetworkController>.Instance.ClansMembersGetList(value => { clanMembers = new List<ClanMember>(value); });

        while (!request.isDone)
        {
            yield return null;
        }

        // One further frame passes after isDone before the next step runs.
        yield return null;

        // Pretenders are fetched only for the owner, so for other players the pool holds member
        // cells only.
        if (SingletonMonoBehaviour<ClanManager>.Instance.IsOwner)
        {
            request = SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerPretendersGetList(value => { pretenders = new List<ClanMember>(value); });

            while(!request.isDone)
            {
                yield return null;
            }

            yield return null;
        }

        loadingWindow.Hide(false);
        // The cells must exist before UpdateClanMemberCells indexes into them, and both must
        // finish before ShowClanPanel, which also indexes the pool by the list counts.
        InitClanMemberCells();
        UpdateClanMemberCells();

        ShowClanPanel();
    }

    /// <summary>
    /// Confirms, then accepts a pretender. The confirmation's OK handler hides that window, shows
    /// loading and sends the request; cancel simply hides it.
    /// </summary>
    void OnClickPretendersAcceptButton(Response.ClanMember pretender)
    {
        MessageWindow window = WindowManager.Instance.GetWindow<MessageWindow>();
        window.onClickOkButton = () =>
        {
            window.Hide(false);
            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerPretendersAccept(pretender.id, () =>
            {
                // On success, the pretender is moved to the end of the member list and the cached
                // members_count is raised by one; for example, a clan of 5 becomes 6.
                pretenders.Remove(pretender);
                clanMembers.Add(pretender);
                ++SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.members_count;
                UpdateClanMemberCells();
                // UpdateClanMemberCells rebinds the shifted slots, then ShowClanPanel resets the
                // member cells to Normal, in that order.
                ShowClanPanel();
                loadingWindow.Hide(false);
                window = WindowManager.Instance.GetWindow<MessageWindow>();
                window.onClickOkButton = () => { window.Hide(true); };
                window.Show(Localization.Instance.Get("msg_clan_pretender_accept"));
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                window = WindowManager.Instance.GetWindow<MessageWindow>();
                window.onClickOkButton = () => { window.Hide(true); };
                // The error text comes from a key built from the server code; for example, code 3
                // looks up "error_3". The message argument is not used.
                window.Show(Localization.Instance.Get($"error_{code}"));
            });
        };
        window.onClickCancelButton = () => { window.Hide(true); };
        window.Show(Localization.Instance.Get("msg_clan_pretender_accept_q"));
    }

    /// <summary>
    /// Rejects a pretender. On success, the pretender is only removed from the pending list;
    /// members_count is unchanged because the pretender never joined.
    /// </summary>
    void OnClickPretendersCancelButton(Response.ClanMember pretender)
    {
        MessageWindow window = WindowManager.Instance.GetWindow<MessageWindow>();
        window.onClickOkButton = () =>
        {
            window.Hide(false);
            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerPretendersCancel(pretender.id, () =>
            {
                pretenders.Remove(pretender);
                UpdateClanMemberCells();
                ShowClanPanel();
                loadingWindow.Hide(false);
                window = WindowManager.Instance.GetWindow<MessageWindow>();
                window.onClickOkButton = () => { window.Hide(true); };
                window.Show(Localization.Instance.Get("msg_clan_pretender_cancel"));
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                window = WindowManager.Instance.GetWindow<MessageWindow>();
                window.onClickOkButton = () => { window.Hide(true); };
                window.Show(Localization.Instance.Get($"error_{code}"));
            });
        };
        window.onClickCancelButton = () => { window.Hide(true); };
        window.Show(Localization.Instance.Get("msg_clan_pretender_cancel_q"));
    }

    /// <summary>
    /// Kicks a member. This handler is reachable only from Control cells, which never include the
    /// player's own entry.
    /// </summary>
    void OnClickClansOwnerMembersKick(Response.ClanMember clanMember)
    {
        MessageWindow window = WindowManager.Instance.GetWindow<MessageWindow>();
        window.onClickOkButton = () =>
        {
            window.Hide(false);
            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerMembersKick(clanMember.id, () =>
            {
                clanMembers.Remove(clanMember);
                // The cached member count drops by one to match the removal from clanMembers.
                --SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.members_count;
                UpdateClanMemberCells();
                // After the kick, the screen stays in the control view, which re-applies the
                // Control type and kick callbacks to the remaining member cells.
                ShowClanControlPanel();
                loadingWindow.Hide(false);
                window = WindowManager.Instance.GetWindow<MessageWindow>();
                window.onClickOkButton = () => { window.Hide(true); };
                window.Show(Localization.Instance.Get("msg_clan_members_kick"));
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                window = WindowManager.Instance.GetWindow<MessageWindow>();
                window.onClickOkButton = () => { window.Hide(true); };
                window.Show(Localization.Instance.Get($"error_{code}"));
            });
        };
        window.onClickCancelButton = () => { window.Hide(true); };
        window.Show(Localization.Instance.Get("msg_clan_members_kick_q"));
    }

    /// <summary>
    /// Transfers ownership to the chosen member. Nothing is patched locally on success; instead,
    /// the OK button on the success message reloads ClanScene, so the screen is rebuilt from fresh
    /// server data.
    /// </summary>
    void OnClickClansOwnerChange(Response.ClanMember clanMember)
    {
        MessageWindow window = WindowManager.Instance.GetWindow<MessageWindow>();
        window.onClickOkButton = () =>
        {
            window.Hide(false);
            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerChange(clanMember.id, () =>
            {
                loadingWindow.Hide(false);
                window = WindowManager.Instance.GetWindow<MessageWindow>();
                window.onClickOkButton = () => { window.Hide(true); SceneController.Instance.LoadScene("Scenes/ClanScene"); };
                window.Show(Localization.Instance.Get("msg_clan_owner_change"));
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                window = WindowManager.Instance.GetWindow<MessageWindow>();
                window.onClickOkButton = () => { window.Hide(true); };
                window.Show(Localization.Instance.Get($"error_{code}"));
            });
        };
        window.onClickCancelButton = () => { window.Hide(true); };
        window.Show(Localization.Instance.Get("msg_clan_owner_change_q"));
    }

    /// <summary>
    /// Owner level-up. This is confirmed first and, like the ownership transfer, refreshes by
    /// reloading ClanScene after the success message rather than by editing ClanManager data.
    /// </summary>
    void OnClickLevelUpButton()
    {
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickCancelButton = () => { messageWindow.Hide(true); };
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(false);
            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerLevelUp(() =>
            {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true); SceneController.Instance.LoadScene("Scenes/ClanScene"); };
                messageWindow.Show(Localization.Instance.Get("msg_clan_levelup"));
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
                messageWindow.Show(Localization.Instance.Get($"error_{code}"));
            });
        };
        messageWindow.Show(Localization.Instance.Get("msg_clan_levelup_q"));
    }

    /// <summary>
    /// Opens the contribution window. Its contribute callback supplies the amount, and the window
    /// is hidden before the request is sent.
    /// </summary>
    void OnClickContributionButton()
    {
        ContributionClanWindow window = WindowManager.Instance.GetWindow<ContributionClanWindow>();
        window.onClickCloseButton = () => { window.Hide(true); };
        window.onClickContributeButton = (value) =>
        {
            window.Hide(true);
            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansMembersAddRubies(value, () =>
            {
                // On success, the amount is subtracted from the local crystal balance, PlayerPrefs
                // is saved, and the same amount is added to the clan total. For example,
                // contributing 50 with 200 crystals leaves 150 and raises total_rubies by 50.
                SingletonResources<DataCenter>.Instance.Crystals -= value;
                PlayerPrefs.Save();
                SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.total_rubies += value;
                // The clan panel is refreshed in place from the patched ClanManager data rather
                // than refetched.
                uiClanPanel.UpdateData(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember, SingletonMonoBehaviour<ClanManager>.Instance.IsOwner);
                loadingWindow.Hide(false);
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
                messageWindow.Show(Localization.Instance.Get("msg_clan_contribute"));                
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
                messageWindow.Show(Localization.Instance.Get($"error_{code}"));
            });
        };
        window.Show(true);
    }

    /// <summary>
    /// Leaves the clan after confirmation. On success, OK reloads ClanScene because the player is
    /// no longer in this clan.
    /// </summary>
    void OnClickClanExitButton()
    {
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickCancelButton = () => { messageWindow.Hide(true); };
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(false);
            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansMembersExit(() =>
            {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true);  SceneController.Instance.LoadScene("Scenes/ClanScene"); };
                messageWindow.Show(Localization.Instance.Get("msg_clan_exit"));
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
                messageWindow.Show(Localization.Instance.Get($"error_{code}"));
            });
        };
        messageWindow.Show(Localization.Instance.Get("msg_clan_exit_q"));
    }

    /// <summary>
    /// Edits the clan description through InputWindow. The window is prefilled with the current
    /// text and capped at GameConfig's description limit, cast to int.
    /// </summary>
    void OnClickEditDescriptionButton()
    {
        InputWindow inputWindow = WindowManager.Instance.GetWindow<InputWindow>();
        inputWindow.onClickOkButton = (value) =>
        {
            inputWindow.Hide(true);
            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerSetDescription(value, () =>
            {
                // The cached description changes only after the server accepts it, and the control
                // panel is then redrawn from that cache.
                SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.description = value;
                uiClanControlPanel.UpdateData(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember);
                loadingWindow.Hide(false);
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
                messageWindow.Show(Localization.Instance.Get("msg_clan_description"));
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
                messageWindow.Show(Localization.Instance.Get($"error_{code}"));
            });
        };
        inputWindow.onClickCloseButton = () => { inputWindow.Hide(true); };
        inputWindow.Show(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.description, (int)SingletonScriptableObject<GameConfig>.Instance.clanDescriptionCharacterLimit, true);
    }

    /// <summary>
    /// Fetches the owned colour ids and the colour price before opening the colours window, so the
    /// window's buy and select actions work on fresh data.
    /// </summary>
    void OnClickEditClanColorButton()
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerGetColorList((response) =>
        {
            loadingWindow.Hide(false);
            // The available ids are replaced with a new copy on every open, and the price is
            // cached for the buy handler below.
            SingletonMonoBehaviour<ClanManager>.Instance.AvailableClanColorIds = new List<int>(response.color_ids);
            SingletonMonoBehaviour<ClanManager>.Instance.ClanColorPrice = response.cost;
            ClanColorsWindow clanColorsWindow = WindowManager.Instance.GetWindow<ClanColorsWindow>();
            clanColorsWindow.onClickCloseButton = () => { clanColorsWindow.Hide(true); };
            clanColorsWindow.onClickBuyButton = (value) =>
            {
                loadingWindow.Show(false);
                SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerBuyColor(value, () =>
                {
                    loadingWindow.Hide(false);
                    SingletonMonoBehaviour<ClanManager>.Instance.AvailableClanColorIds.Add(value);
                    // A purchase adds the id locally and charges the cached price to the clan
                    // total; for example, with a price of 100 and a total_rubies of 500, the total
                    // becomes 400. The window is then redrawn.
                    SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.total_rubies -= SingletonMonoBehaviour<ClanManager>.Instance.ClanColorPrice;
                    clanColorsWindow.UpdateData();
                    MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
                    messageWindow.Show(Localization.Instance.Get("msg_clan_buy_color"));
                }, (code, message) =>
                {
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
                    messageWindow.Show(Localization.Instance.Get($"error_{code}"));
                });
            };
            clanColorsWindow.onClickSelectButton = (value) =>
            {
                loadingWindow.Show(false);
                SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerSetColor(value, () =>
                {
                    loadingWindow.Hide(false);
                    // Selecting an owned colour goes through ClanManager.SetClanColorId once the
                    // server confirms, and the colours window is then redrawn.
                    SingletonMonoBehaviour<ClanManager>.Instance.SetClanColorId(value);
                    clanColorsWindow.UpdateData();
                    MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
                    messageWindow.Show(Localization.Instance.Get("msg_clan_set_color"));
                }, (code, message) =>
                {
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
                    messageWindow.Show(Localization.Instance.Get($"error_{code}"));
                });
            };
            clanColorsWindow.Show(true);
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
            messageWindow.Show(Localization.Instance.Get($"error_{code}"));
        });
    }

    /// <summary>
    /// Sets whether the clan is open, using the value passed by the control panel. No confirmation
    /// is shown, and the success message key depends on the value.
    /// </summary>
    void OnClickOpenButton(bool value)
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerSetOpen(value, () =>
        {
            // is_open is cached only after success, so on failure the control panel keeps showing
            // the previous state.
            SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.is_open = value;
            loadingWindow.Hide(false);
            uiClanControlPanel.UpdateData(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
            messageWindow.Show(Localization.Instance.Get(value ? "msg_clan_open" : "msg_clan_close"));
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
            messageWindow.Show(Localization.Instance.Get($"error_{code}"));
        });
    }

    /// <summary>
    /// Edits the clan message. It mirrors the description editor, but stores the text through
    /// ClanManager.SetClanMessage and does not redraw the control panel.
    /// </summary>
    void OnClickEditClanMessageButton()
    {
        InputWindow inputWindow = WindowManager.Instance.GetWindow<InputWindow>();
        inputWindow.onClickOkButton = (value) =>
        {
            inputWindow.Hide(true);
            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerSetMessage(value, () =>
            {
                SingletonMonoBehaviour<ClanManager>.Instance.SetClanMessage(value);
                loadingWindow.Hide(false);
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
                messageWindow.Show(Localization.Instance.Get("msg_clan_message"));
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
                messageWindow.Show(Localization.Instance.Get($"error_{code}"));
            });
        };
        inputWindow.onClickCloseButton = () => { inputWindow.Hide(true); };
        // The message input is capped by the chat message limit, not by the description limit.
        inputWindow.Show(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.message, (int)SingletonScriptableObject<GameConfig>.Instance.chatMessageCharacterLimit, true);
    }

    /// <summary>
    /// Dismisses the clan after confirmation. On success, OK reloads ClanScene; no local clan data
    /// is cleared here.
    /// </summary>
    void OnClickDismissClanButton()
    {
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickCancelButton = () => { messageWindow.Hide(true); };
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(false);
            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerDismiss(() =>
            {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true); SceneController.Instance.LoadScene("Scenes/ClanScene"); };
                messageWindow.Show(Localization.Instance.Get("msg_clan_dismiss"));
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
                messageWindow.Show(Localization.Instance.Get($"error_{code}"));
            });
        };
        messageWindow.Show(Localization.Instance.Get("msg_clan_dismiss_q"));
    }
}
