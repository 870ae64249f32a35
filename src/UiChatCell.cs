/*
 * Shows one chat message as a cell and reports clicks as the other party's user id. Set picks the
 * layout: the player's own messages are left-aligned, with the recipient's name in the header only
 * when the message has a recipient. Messages from others are right-aligned with the sender's name
 * above the text. UpdateTime rewrites just the header so a tab can refresh times without
 * rebuilding the cell.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiChatCell : MonoBehaviour
{
	public Action<int> onClickButton;

	[SerializeField] private Text timeText = null;
	[SerializeField] private Text messageText = null;
	[SerializeField] private Button button = null;

	/// <summary>
	/// Kept from Set so UpdateTime and OnClickButton can reuse it; both assume Set has already run.
	/// </summary>
	private Response.Message message;

	public void Set(Response.Message message)
	{
		this.message = message;

		if (message.from_user_id == User.Id)
		{
			// A positive to_user_id marks a message sent to a specific user; only then is the
			// button clickable for the player's own message.
			if (message.to_user_id > 0)
			{
				button.interactable = true;
				// message.color_id indexes clanColors directly, so it must be within that array's
				// range.
				timeText.text = string.Format("<color=#{0}>[{1}]</color> {2}", ColorUtility.ToHtmlStringRGB(SingletonScriptableObject<GameConfig>.Instance.clanColors[message.color_id]), message.to_user_name, message.time.ToDateTimeChatFormat());
			}
			else
			{
				button.interactable = false;
				timeText.text = message.time.ToDateTimeChatFormat();
			}

			messageText.alignment = TextAnchor.UpperLeft;
			// The leading newline puts the text on a second line, as in the other branch where the
			// sender's name fills the first line.
			messageText.text = string.Format("\n{0}", message.text);
		}
		else
		{
			button.interactable = true;
			timeText.text = message.time.ToDateTimeChatFormat();
			messageText.alignment = TextAnchor.UpperRight;
			messageText.text = string.Format("<color=#{0}>{1}</color>\n{2}", ColorUtility.ToHtmlStringRGB(SingletonScriptableObject<GameConfig>.Instance.clanColors[message.color_id]), message.from_user_name, message.text);
		}

		messageText.color = SingletonScriptableObject<GameConfig>.Instance.clanColors[message.color_id];
	}

	public void UpdateTime()
	{
		if (message.from_user_id == User.Id)
		{
			if (message.to_user_id > 0)
			{
				timeText.text = string.Format("<color=#{0}>[{1}]</color> {2}", ColorUtility.ToHtmlStringRGB(SingletonScriptableObject<GameConfig>.Instance.clanColors[message.color_id]), message.to_user_name, message.time.ToDateTimeChatFormat());
			}
			else
			{
				timeText.text = message.time.ToDateTimeChatFormat();
			}
		}
		else
		{
			timeText.text = message.time.ToDateTimeChatFormat();
		}
	}

	public void OnClickButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");

		if (onClickButton != null)
		{
			// For the player's own message sent to someone, the recipient's id is reported; in
			// every other case the sender's id is reported.
			if (message.from_user_id == User.Id && message.to_user_id > 0)
			{
				onClickButton(message.to_user_id);
			}
			else
			{
				onClickButton(message.from_user_id);
			}
		}
	}
}
