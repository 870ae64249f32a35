/*
 * Extends the tab strip to run the chat panel, with world, clan and private tabs whose indices
 * match E_ChatType values. While enabled it listens for incoming messages and lights a notice on
 * any tab other than the open one. It also listens for clan changes to lock or unlock the clan tab
 * and show the clan's message. A once-per-second tick refreshes the input placeholder for the open
 * tab. Submitting the input field checks login, recipient prefix and crystals before sending
 * through ChatController, and world messages are charged only after a successful send.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiChatTabs : UiTabs
{
    [SerializeField]
    Text clanMessageText;
    [SerializeField]
    InputField inputField;
    [SerializeField]
    Text inputPlaceholderText;
    [SerializeField]
    GameObject worldNoticeGO;
    [SerializeField]
    GameObject clanNoticeGO;
    [SerializeField]
    GameObject privateNoticeGO;

    /// <summary>
    /// Static events outlive this object, so every subscription here is undone in OnDisable.
    /// </summary>
    private void OnEnable()
    {
        TimeManager.onEverySecondUpdate += UpdatePlaceholderText;
        ChatController.onWorldMessageReceived += OnWorldMessageReceived;
        ChatController.onClanMessageReceived += OnClanMessageReceived;
        ChatController.onPrivateMessageReceived += OnPrivateMessageReceived;
        ClanManager.onClanMemberChanged += OnClanMemberChanged;
        ClanManager.onClanMessageChanged += OnClanMessageChanged;
    }

    private void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= UpdatePlaceholderText;
        ChatController.onWorldMessageReceived -= OnWorldMessageReceived;
        ChatController.onClanMessageReceived -= OnClanMessageReceived;
        ChatController.onPrivateMessageReceived -= OnPrivateMessageReceived;
        ClanManager.onClanMemberChanged -= OnClanMemberChanged;
        ClanManager.onClanMessageChanged -= OnClanMessageChanged;
    }

    /// <summary>
    /// Marks the world tab when a world message arrives while another tab is open.
    /// </summary>
    private void OnWorldMessageReceived()
    {
        if (ActiveTabIndex != (int)E_ChatType.World)
            worldNoticeGO.SetActive(true);
    }

    private void OnClanMessageReceived()
    {
        if (ActiveTabIndex != (int)E_ChatType.Clan)
            clanNoticeGO.SetActive(true);
    }

    private void OnPrivateMessageReceived()
    {
        if (ActiveTabIndex != (int)E_ChatType.Private)
            privateNoticeGO.SetActive(true);
    }

    /// <summary>
    /// Leaving a clan disables the clan tab and moves off it. base.SetActiveTabIndex skips this
    /// class's override, so notices and the placeholder are not touched until the next tick.
    /// </summary>
    private void OnClanMemberChanged(Response.Clan value)
    {
        if (value == null)
        {
            uiTabButtons[(int)E_ChatType.Clan].Interactable = false;
            if (ActiveTabIndex == (int)E_ChatType.Clan)
                base.SetActiveTabIndex((int)E_ChatType.World);
        }
        else
        {
            uiTabButtons[(int)E_ChatType.Clan].Interactable = true;
            clanMessageText.text = string.Format(Localization.Instance.Get("clan_message"), value.message);
        }
    }

    private void OnClanMessageChanged(string value)
    {
        clanMessageText.text = string.Format(Localization.Instance.Get("clan_message"), value);
    }

    public override void Init()
    {
        base.Init();

        // Sets the clan tab from the current membership; later changes arrive through
        // OnClanMemberChanged.
        if (ClanManager.Instance.IsClanMember)
        {
            uiTabButtons[(int)E_ChatType.Clan].Interactable = true;
            clanMessageText.text = string.Format(Localization.Instance.Get("clan_message"), ClanManager.Instance.ClanMember.message);
        }
        else
        {
            uiTabButtons[(int)E_ChatType.Clan].Interactable = false;
        }

        worldNoticeGO.SetActive(false);
        clanNoticeGO.SetActive(false);
        privateNoticeGO.SetActive(false);

        // Clicking a message in any tab prefills a private reply through OnClickMessage.
        foreach (UiChatTabContent ui in TabContents)
        {
            ui.onClickMessage = OnClickMessage;
        }

        inputField.characterLimit = (int)GameConfig.Instance.chatMessageCharacterLimit;
    }

    /// <summary>
    /// Opening a tab clears its notice and refreshes the placeholder at once, rather than waiting
    /// for the tick.
    /// </summary>
    public override void SetActiveTabIndex(int index)
    {
        base.SetActiveTabIndex(index);
        switch ((E_ChatType)index)
        {
            case E_ChatType.World:
                worldNoticeGO.SetActive(false);
                break;
            case E_ChatType.Clan:
                clanNoticeGO.SetActive(false);
                break;
            case E_ChatType.Private:
                privateNoticeGO.SetActive(false);
                break;
        }

        UpdatePlaceholderText();
    }

    /// <summary>
    /// Runs every second, so the world price shown follows GetWorldMessagePrice as it changes; it
    /// also keeps clearing the notice of the open tab.
    /// </summary>
    void UpdatePlaceholderText()
    {
        switch ((E_ChatType)ActiveTabIndex)
        {
            case E_ChatType.World:
                inputPlaceholderText.text = string.Format(Localization.Instance.Get("chat_input_placeholder"), ChatController.Instance.GetWorldMessagePrice());
                worldNoticeGO.SetActive(false);
                break;
            case E_ChatType.Clan:
                inputPlaceholderText.text = Localization.Instance.Get("chat_input_placeholder2");
                clanNoticeGO.SetActive(false);
                break;
            case E_ChatType.Private:
                inputPlaceholderText.text = Localization.Instance.Get("chat_input_placeholder3");
                privateNoticeGO.SetActive(false);
                break;
        }
    }

    private void OnClickMessage(int userId)
    {
        Debug.Log("OnClickMessage " + userId);
        // Writes the #id prefix that OnEndEditInputField reads as a private recipient.
        inputField.text = "#" + userId + " ";
        inputField.ActivateInputField();
        inputField.Select();
    }

    public void OnEndEditInputField(string value)
    {
        if (string.IsNullOrEmpty(inputField.text))
            return;

        // Sending needs a social login; without a token the player is offered a login instead.
        if (string.IsNullOrEmpty(User.SocialToken))
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickCancelButton = () => messageWindow.Hide(true);
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
                GameController.Instance.LoginVk();
            };
            messageWindow.Show(Localization.Instance.Get("msg_chat_need_social"), true);
            return;
        }

        string message = inputField.text;
        E_ChatType chatType = ((UiChatTabContent)ActiveTabContent).ChatType;
        int receiverVkId = 0;
        // Splits into at most two parts at the first space. Example: "#123 hello there" gives
        // "#123" and "hello there", and 123 is parsed from after the first character. "#abc hi"
        // fails to parse and leaves 0, and "#123" alone has no second part.
        string[] masMessage = inputField.text.Split(new char[1] { ' ' }, 2);
        if (masMessage.Length > 1 && masMessage[0].Contains("#"))
        {
            int.TryParse(masMessage[0].Substring(1), out receiverVkId);
        }

        if (receiverVkId > 0)
        {
            // Drops the prefix and its space, so the example sends "hello there" privately and
            // switches to the private tab.
            message = inputField.text.Substring(masMessage[0].Length + 1);
            chatType = E_ChatType.Private;
            base.SetActiveTabIndex((int)E_ChatType.Private);
        }
        else
        {
            // On the private tab a message must carry a recipient prefix.
            if (chatType == E_ChatType.Private)
            {
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => messageWindow.Hide(true);
                messageWindow.Show(Localization.Instance.Get("msg_chat_private_format"), true);
                return;
            }
            else if (chatType == E_ChatType.World)
            {
                // Only world chat costs crystals, and the balance is checked before sending.
                if (DataCenter.Instance.Crystals < ChatController.Instance.GetWorldMessagePrice())
                {
                    MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () => messageWindow.Hide(true);
                    messageWindow.Show(Localization.Instance.Get("msg_few_cristals"), true);
                    return;
                }
            }
        }

        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        ChatController.Instance.SendMassage(chatType, receiverVkId, message, () =>
        {
            loadingWindow.Hide(false);
            // The charge goes through GameController in the game scene and straight to DataCenter
            // elsewhere; the send time is stored for world messages only.
            if (chatType == E_ChatType.World)
            {
                if (SceneController.Instance != null && SceneController.Instance.CurrScenePath == "Scenes/GameScene")
                    GameController.Instance.ChangeCrystals(-ChatController.Instance.GetWorldMessagePrice());
                else
                    DataCenter.Instance.Crystals -= ChatController.Instance.GetWorldMessagePrice();
                ChatController.LastSendWorldMessageTime = DateTime.UtcNow.Ticks;
            }
        }
        , (int code, string errorMessage) =>
        {
            loadingWindow.Hide(false);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("error_send_message"), true);
        });

        // The field is cleared as soon as the request starts, so the text is gone even if the send
        // then fails.
        inputField.text = null;
    }
}
