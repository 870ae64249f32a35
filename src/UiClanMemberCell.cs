/*
 * Renders one clan member row: name, highest stage, rubies contributed and online status, plus a
 * layout chosen by cell type. Set stores the member and fills the fixed texts. SetCellType must
 * come after Set, because it reads the stored member to decide the online state before it arranges
 * the contribution box, the main button and the cancel button. The main button passes the stored
 * member to onClickButton unless a siege is running, in which case a message is shown instead. The
 * cancel button passes it to onClickCancelButton whenever one is set.
 */
using System;
using static Response;
using UnityEngine;
using UnityEngine.UI;

public class UiClanMemberCell : MonoBehaviour
{
    public enum E_CellType
    {
        Normal, Control, ChangeOwner, Pretender
    }

    public Action<ClanMember> onClickButton;

    public Action<ClanMember> onClickCancelButton;

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Text satgeText;

    [SerializeField]
    private Text aliasLastOnlineText;

    [SerializeField]
    private Text lastOnlineText;

    [SerializeField]
    private Text onlineText;

    [SerializeField]
    private RectTransform contributionRT;

    [SerializeField]
    private Text contributionText;

    [SerializeField]
    private Button button;

    [SerializeField]
    private RectTransform buttonRT;

    [SerializeField]
    private Text buttonText;

    [SerializeField]
    private Button cancelButton;

    [Space]
    [SerializeField]
    private float longButtonWight;

    [SerializeField]
    private float shortButtonWight;

    /// <summary>
    /// Holds the member last passed to Set; SetCellType and both click handlers read it, so it is
    /// null until Set runs.
    /// </summary>
    private ClanMember clanMember;

    public void Set(ClanMember clanMember)
    {
        this.clanMember = clanMember;
        nameText.text = clanMember.name;
        satgeText.text = clanMember.stage_high.ToString();
        contributionText.text = clanMember.total_rubies.ToDecimalDisplay();
    }

    public void SetCellType(E_CellType cellType)
    {
        // A member counts as online if last seen within five minutes of UTC now: seen 3 minutes
        // ago shows only the online label, while seen 10 minutes ago shows the last-online caption
        // and the formatted time instead.
        var lastOnlineDateTime = clanMember.online_last_time.UnixTimeToDateTime();
        if (lastOnlineDateTime >= DateTime.UtcNow.AddMinutes(-5))
        {
            aliasLastOnlineText.gameObject.SetActive(false);
            lastOnlineText.gameObject.SetActive(false);
            onlineText.gameObject.SetActive(true);
        }
        else
        {
            aliasLastOnlineText.gameObject.SetActive(true);
            lastOnlineText.gameObject.SetActive(true);
            lastOnlineText.text = clanMember.online_last_time.ToDateTimeChatFormat();
            onlineText.gameObject.SetActive(false);
        }

        switch (cellType)
        {
            // Pretender rows hide the contribution and show the accept button at the short width,
            // next to the cancel button.
            case E_CellType.Pretender:
                contributionRT.gameObject.SetActive(false);
                button.gameObject.SetActive(true);
                // Accepting is allowed only while the clan has a free place, read from ClanManager
                // rather than from this row: 19 members of 20 enables the button, 20 of 20
                // disables it.
                button.interactable = ClanManager.Instance.ClanMember.members_count < ClanManager.Instance.ClanMember.place_max;
                buttonRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, shortButtonWight);
                buttonText.text = Localization.Instance.Get("clan_accept_pretender_btn");
                cancelButton.gameObject.SetActive(true);
                break;

            case E_CellType.Normal:
                contributionRT.gameObject.SetActive(true);
                contributionRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, longButtonWight);
                button.gameObject.SetActive(false);
                cancelButton.gameObject.SetActive(false);
                break;

            // Control rows keep the contribution at the short width, with the cancel button beside
            // it and no main button.
            case E_CellType.Control:
                contributionRT.gameObject.SetActive(true);
                contributionRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, shortButtonWight);
                button.gameObject.SetActive(false);
                cancelButton.gameObject.SetActive(true);
                break;

            // ChangeOwner rows use the long main button to appoint this member; it is always
            // enabled and has no cancel button.
            case E_CellType.ChangeOwner:
                contributionRT.gameObject.SetActive(false);
                button.gameObject.SetActive(true);
                button.interactable = true;
                buttonRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, longButtonWight);
                buttonText.text = Localization.Instance.Get("clan_appoint_owner_btn");
                cancelButton.gameObject.SetActive(false);
                break;
        }
    }

    public void OnClickButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        // While a siege has status Start the action is refused with a message and the callback is
        // not invoked; with no siege, or any other status, the callback receives the stored
        // member.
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
            if (onClickButton != null)
            {
                onClickButton(clanMember);
            }
        }
    }

    public void OnClickCancelButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickCancelButton != null)
        {
            onClickCancelButton(clanMember);
        }
    }
}
