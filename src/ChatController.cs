/*
 * Polls a chat server on a timer and keeps three message lists (world, clan, private), each paired
 * with a buffer of messages that arrived since the first poll. QueryMessage appends each reply's
 * messages and trims every list to the configured maximum. It then raises the matching static
 * event and stores the server's update time as the cursor for the next poll. UI tabs read the full
 * list or the buffer and then clear the buffer. Init must run before QueryMessage or SendMassage,
 * since both use the timer it creates.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class ChatController : SingletonMonoBehaviour<ChatController>
{
	/// <summary>
	/// Raised after each successful poll with the new LastReceivedTime.
	/// </summary>
	public static Action<int> onTimeReceived;
	public static Action onWorldMessageReceived;
	public static Action onClanMessageReceived;
	public static Action onPrivateMessageReceived;

	/// <summary>
	/// Poll cursor sent to the server; 0 means no poll has succeeded yet, so the next reply is
	/// treated as the initial load.
	/// </summary>
	public static int LastReceivedTime { get; set; }
	/// <summary>
	/// Persisted in ObscuredPrefs under a fixed key and read as 0 when absent; GetWorldMessagePrice
	/// compares it with the current UTC time.
	/// </summary>
	public static long LastSendWorldMessageTime {
		get { return ObscuredPrefs.GetLong("last_send_world_message_time", 0); }
		set { ObscuredPrefs.SetLong("last_send_world_message_time", value); }
	}

	private Timer timer;
	private List<Response.Message> worldMessages = new List<Response.Message>();
	private List<Response.Message> clanMessages = new List<Response.Message>();
	private List<Response.Message> privateMessages = new List<Response.Message>();
	/// <summary>
	/// Buffers hold only messages received after the initial load, so a view that already shows the
	/// full list can append just the new ones.
	/// </summary>
	private List<Response.Message> worldBufferMessages = new List<Response.Message>();
	private List<Response.Message> clanBufferMessages = new List<Response.Message>();
	private List<Response.Message> privateBufferMessages = new List<Response.Message>();

	protected override void Awake()
	{
		base.Awake();

		DontDestroyOnLoad(gameObject);
	}

	public void Init()
	{
		// The guard keeps repeated Init calls from creating a second timer.
		if (timer == null)
		{
			timer = new Timer(SingletonScriptableObject<GameConfig>.Instance.chatUpdateTime, QueryMessage, null, true);
		}
	}

	public void QueryMessage()
	{
		// The timer is restarted in both callbacks, so the next poll is timed from when this reply
		// or error arrives.
		SingletonMonoBehaviour<NetworkController>.Instance.MessagesGetList(LastReceivedTime, (value) =>
		{
			timer.Restart();

			if (value.all_chat != null)
			{
				// On the initial load (cursor 0) messages go only to the full list, because a view
				// that is empty reads the full list anyway.
				if (LastReceivedTime > 0)
				{
					foreach (var message in value.all_chat)
					{
						worldMessages.Add(message);
						worldBufferMessages.Add(message);
					}
				}
				else
				{
					foreach (var message in value.all_chat)
					{
						worldMessages.Add(message);
					}
				}

				// Trimming removes from the front so the newest entries stay: with chatMessagesMax
				// 50, a list of 48 plus 5 new becomes 53 and its first 3 are removed.
				if (worldMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax)
				{
					worldMessages.RemoveRange(0, worldMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
				}

				if (worldBufferMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax)
				{
					worldBufferMessages.RemoveRange(0, worldBufferMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
				}

				// The event fires only when this reply actually carried world messages, not for a
				// null or empty array.
				if (value.all_chat.Length > 0)
				{
					if (onWorldMessageReceived != null)
					{
						onWorldMessageReceived();
					}
				}
			}

			if (value.clan_chat != null)
			{
				if (LastReceivedTime > 0)
				{
					foreach (var message in value.clan_chat)
					{
						clanMessages.Add(message);
						clanBufferMessages.Add(message);
					}
				}
				else
				{
					foreach (var message in value.clan_chat)
					{
						clanMessages.Add(message);
					}
				}

				if (clanMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax)
				{
					clanMessages.RemoveRange(0, clanMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
				}

				if (clanBufferMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax)
				{
					clanBufferMessages.RemoveRange(0, clanBufferMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
				}

				if (value.clan_chat.Length > 0)
				{
					if (onClanMessageReceived != null)
					{
						onClanMessageReceived();
					}
				}
			}

			if (value.private_chat != null)
			{
				if (LastReceivedTime > 0)
				{
					foreach (var message in value.private_chat)
					{
						privateMessages.Add(message);
						privateBufferMessages.Add(message);
					}
				}
				else
				{
					foreach (var message in value.private_chat)
					{
						privateMessages.Add(message);
					}
				}

				if (privateMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax)
				{
					privateMessages.RemoveRange(0, privateMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
				}

				if (privateBufferMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax)
				{
					privateBufferMessages.RemoveRange(0, privateBufferMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
				}

				if (value.private_chat.Length > 0)
				{
					if (onPrivateMessageReceived != null)
					{
						onPrivateMessageReceived();
					}
				}
			}

			// The cursor is updated only after all three lists are handled, so a poll that fails
			// leaves it unchanged.
			LastReceivedTime = value.last_update_time;

			if (onTimeReceived != null)
			{
				onTimeReceived(LastReceivedTime);
			}
		}, (int code, string message) =>
		{
			timer.Restart();

			LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
			loadingWindow.Hide(false);

			// While the error window is shown, game time is paused and Unity's timeScale is set to
			// 0.
			SingletonMonoBehaviour<TimeManager>.Instance.IsPauseTime = true;
			UnityEngine.Time.timeScale = 0;

			MessageWindow window = WindowManager.Instance.GetWindow<MessageWindow>();
			window.onClickOkButton = () =>
			{
				window.Hide(false);

				// Code 400 only closes the window and resumes time; any other code keeps time
				// paused, shows the loading window and polls again.
				if (code == 400)
				{
					SingletonMonoBehaviour<TimeManager>.Instance.IsPauseTime = false;
					UnityEngine.Time.timeScale = 1;
				}
				else
				{
					loadingWindow.Show(false);

					SingletonMonoBehaviour<TimeManager>.Instance.IsPauseTime = true;
					UnityEngine.Time.timeScale = 0;

					QueryMessage();
				}
			};
			// The window text is the localized entry for "error_" followed by the code.
			window.Show(Localization.Instance.Get("error_" + code), false);
		});
	}

	public List<Response.Message> GetMessages(E_ChatType chatType)
	{
		switch (chatType)
		{
			case E_ChatType.World: return worldMessages;
			case E_ChatType.Clan: return clanMessages;
			case E_ChatType.Private: return privateMessages;
		}

		// A chat type outside the three cases gets null; UiChatTabContent checks for that.
		return null;
	}

	public List<Response.Message> GetBufferMessages(E_ChatType chatType)
	{
		switch (chatType)
		{
			case E_ChatType.World: return worldBufferMessages;
			case E_ChatType.Clan: return clanBufferMessages;
			case E_ChatType.Private: return privateBufferMessages;
		}

		return null;
	}

	public void ClearBufferMessages(E_ChatType chatType)
	{
		switch (chatType)
		{
			case E_ChatType.World:
				worldBufferMessages.Clear();
				break;
			case E_ChatType.Clan:
				clanBufferMessages.Clear();
				break;
			case E_ChatType.Private:
				privateBufferMessages.Clear();
				break;
		}
	}

	public bool ContainsBufferMessage()
	{
		// World messages are left out; only clan and private buffers count.
		if (clanBufferMessages.Count > 0 || privateBufferMessages.Count > 0)
		{
			return true;
		}

		return false;
	}

	public int GetWorldMessagePrice()
	{
		// The higher price applies within chatPrice2Time seconds of the last stored send: with 60
		// seconds, a send at time T makes calls up to T+60s return chatWorldMessagePrice2.
		if (DateTime.UtcNow < LastSendWorldMessageTime.ToDateTime().AddSeconds(SingletonScriptableObject<GameConfig>.Instance.chatPrice2Time))
		{
			return SingletonScriptableObject<GameConfig>.Instance.chatWorldMessagePrice2;
		}

		return SingletonScriptableObject<GameConfig>.Instance.chatWorldMessagePrice;
	}

	public void SendMassage(E_ChatType chatType, int toUserId, string message, Action success, Action<int, string> fail)
	{
		SingletonMonoBehaviour<NetworkController>.Instance.MessagesSend(chatType, toUserId, message, () =>
		{
			// After a successful send the poll timer is fired so the reply can pick up the new
			// message, then the caller's success callback runs; fail is passed through unchanged.
			timer.Fire();

			if (success != null)
			{
				success();
			}
		}, fail);
	}

	/// <summary>
	/// Zeroing the cursor makes the next poll behave as an initial load again.
	/// </summary>
	public void Wipe()
	{
		LastReceivedTime = 0;
		LastSendWorldMessageTime = 0;

		worldMessages.Clear();
		clanMessages.Clear();
		privateMessages.Clear();

		worldBufferMessages.Clear();
		clanBufferMessages.Clear();
		privateBufferMessages.Clear();
	}
}
