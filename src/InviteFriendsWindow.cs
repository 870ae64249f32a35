/*
 * Lists social friends who can be invited. The list is loaded from the network on the first Show,
 * with a loading indicator shown while the request runs. Each friend cell's invite button sends a
 * VK invite; on success, the invite is registered with the server and that friend's cell is
 * hidden. Network errors appear in the shared MessageWindow, and error 410 also offers to repeat
 * the VK login. Hide aborts an unfinished friends request and clears the close callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Networking;

public class InviteFriendsWindow : Window
{
  [SerializeField] Text messageText;
  [SerializeField] ScrollRect scrollRect;
  [SerializeField] GameObject loadingGO;
  [SerializeField] UiInviteFriendCell uiInviteFriendCellPrefab;
  UiInviteFriendCell [] uiInviteFriendCells;
  /// <summary>
  /// Kept so that UpdateContent can tell whether loading is still running and Hide can abort it.
  /// </summary>
  UnityWebRequest getSocialFriendsRequest;
  public Action onClickCloseButton;

  public override void Show(bool animation = true)
  {
    base.Show (animation);
    messageText.text = Localization.Instance.Get ("invite_friend_msg");
    uiInviteFriendCellPrefab.gameObject.SetActive (false);
    // The cells stay null until a load succeeds, so a failed or aborted load is retried on the
    // next Show, while a loaded list is kept.
    if (uiInviteFriendCells == null)
      QueryGetSocialFriends();
    // Runs right after the request starts, so the loading indicator normally shows until a
    // callback calls this again.
    UpdateContent ();
  }

  public override void Hide (bool animation = true)
  {
    base.Hide (animation);
    // Only a request still in flight is aborted; a finished request is left alone.
    if (getSocialFriendsRequest != null && !getSocialFriendsRequest.isDone)
    {
      getSocialFriendsRequest.Abort ();
    }
    onClickCloseButton = null;
  }

  void UpdateContent()
  {
    // The loading state comes from the stored request alone: with no request, or a finished one,
    // the list is shown.
    if (getSocialFriendsRequest != null && !getSocialFriendsRequest.isDone)
    {
      scrollRect.gameObject.SetActive (false);
      loadingGO.SetActive (true);
    }
    else
    {
      scrollRect.gameObject.SetActive (true);
      loadingGO.SetActive (false);
    }
  }

  public override void OnClickCloseButton ()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound ("Sounds/Click");
    if (onClickCloseButton != null)
      onClickCloseButton ();
  }

  void OnClickInviteButton(long id)
  {
    QueryInviteFriendVk(id, Localization.Instance.Get("invite_friend_send"));
  }

  void QueryGetSocialFriends()
  {
    getSocialFriendsRequest = SingletonMonoBehaviour<NetworkController>.Instance.GetFriends(
      (Response.Friend [] value) =>
      {
        // Switches between the list and the indicator based on the request state, before the cells
        // are created.
        UpdateContent();
        uiInviteFriendCells = new UiInviteFriendCell[value.Length];
        for (int i = 0; i < value.Length; i++)
        {
          uiInviteFriendCells [i] = Instantiate (uiInviteFriendCellPrefab, uiInviteFriendCellPrefab.transform.parent);
          uiInviteFriendCells [i].gameObject.SetActive (true);
          uiInviteFriendCells [i].Init (value [i].id, value [i].avatar, value [i].name);
          uiInviteFriendCells [i].onClickInviteButton = OnClickInviteButton;
        }
      },
      (int code, string message) =>
      {
        UpdateContent();
        // Code 410 is handled as a bad social token: OK hides the message and repeats the VK
        // login, while Cancel only hides it.
        if (code == 410)
        {
          // Both branches close the loading overlay without animation before the message appears.
          WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
          MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
          messageWindow.onClickOkButton = () =>
          {
            messageWindow.Hide();
            GameController.Instance.RepeateLoginVk();
          };
          messageWindow.onClickCancelButton = () =>
          {
            messageWindow.Hide();
          };
          messageWindow.Show(Localization.Instance.Get("msg_incorrect_social_token"));
        }
        else
        {
          WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
          MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
          messageWindow.onClickOkButton = () =>
          {
            messageWindow.Hide();
          };
          // Other codes choose a localized message by key; for example, code 500 uses "error_500".
          messageWindow.Show(Localization.Instance.Get("error_" + code));
        }
      }
    );
  }

  void QueryInviteFriendVk(long id, string text)
  {
    // Shows the loading overlay without animation and switches pause ads off before the invite
    // request starts.
    WindowManager.Instance.GetWindow<LoadingWindow> ().Show (false);
    SingletonMonoBehaviour<AdsController>.Instance.IsAvailablePauseAds = false;
    SingletonMonoBehaviour<NetworkController>.Instance.InviteFriendVk(
      id,
      text,
      () =>
      {
        // The loading overlay stays up through the second request; both of QueryAddInviteFriend's
        // callbacks hide it.
        QueryAddInviteFriend(id, E_SocialType.vk);
      },
      (int code, string message) =>
      {
        WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () =>
        {
          messageWindow.Hide();
        };
        // Unlike the other error paths, this one shows the raw code and message instead of a
        // localized text.
        messageWindow.Show(code + " " + message);
      }
    );
  }

  void QueryAddInviteFriend(long id, E_SocialType socialType)
  {
    SingletonMonoBehaviour<NetworkController>.Instance.AddInviteFriend(
      id,
      socialType,
      () =>
      {
        WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
        // Every cell with the matching friend id is hidden rather than destroyed, so the cell
        // array keeps its length.
        for (int i = 0; i < uiInviteFriendCells.Length; i++)
        {
          if (uiInviteFriendCells[i].Id == id)
          {
            uiInviteFriendCells[i].gameObject.SetActive(false);
          }
        }
      },
      (int code, string message) =>
      {
        WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () =>
        {
          messageWindow.Hide();
        };
        messageWindow.Show(Localization.Instance.Get("error_" + code));
      }
    );
  }
}
