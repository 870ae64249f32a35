/*
 * Fills one chat tab with UiChatCell objects for a single chat type and keeps them current. While
 * enabled, the tab listens to the ChatController event for its type and rebuilds on each one.
 * UpdateContent loads the full list when it has no cells and only the buffer after that. It then
 * clears the buffer and scrolls to the newest message. Cells come from ObjectPool and are recycled
 * once the count reaches the configured maximum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiChatTabContent : UiTabContent
{
	public Action<int> onClickMessage;

	[SerializeField] private E_ChatType chatType = E_ChatType.World;
	[SerializeField] private GameObject uiChatCellPrefab = null;
	[SerializeField] private ScrollRect scrollRect = null;
	[SerializeField] private Transform contentTransform = null;

	private List<UiChatCell> uiChatCells = new List<UiChatCell>();

	public E_ChatType ChatType
	{
		get { return chatType; }
	}

	private void OnEnable()
	{
		switch (chatType)
		{
			case E_ChatType.World:
				// Subscribing here and unsubscribing in OnDisable means a hidden tab gets no
				// events; its messages wait in the controller's buffer until the next
				// UpdateContent.
				ChatController.onWorldMessageReceived += OnMessageReceived;
				break;
			case E_ChatType.Clan:
				ChatController.onClanMessageReceived += OnMessageReceived;
				break;
			case E_ChatType.Private:
				ChatController.onPrivateMessageReceived += OnMessageReceived;
				break;
		}
	}

	private void OnDisable()
	{
		switch (chatType)
		{
			case E_ChatType.World:
				ChatController.onWorldMessageReceived -= OnMessageReceived;
				break;
			case E_ChatType.Clan:
				ChatController.onClanMessageReceived -= OnMessageReceived;
				break;
			case E_ChatType.Private:
				ChatController.onPrivateMessageReceived -= OnMessageReceived;
				break;
		}
	}

	private void OnMessageReceived()
	{
		UpdateContent();
	}

	protected override void Init()
	{
		base.Init();

		UpdateContent();
	}

	public override void UpdateContent()
	{
		base.UpdateContent();

		// Times on existing cells are refreshed first, even when nothing new has arrived.
		for (int i = 0; i < uiChatCells.Count; i++)
		{
			uiChatCells[i].UpdateTime();
		}

		List<Response.Message> messages;

		// An empty tab builds from the full list; the buffer is still cleared below, so messages
		// already in the full list are not added twice later.
		if (uiChatCells.Count == 0)
		{
			messages = SingletonMonoBehaviour<ChatController>.Instance.GetMessages(chatType);
		}
		else
		{
			messages = SingletonMonoBehaviour<ChatController>.Instance.GetBufferMessages(chatType);
		}

		if (messages == null || messages.Count == 0)
		{
			return;
		}

		for (int i = 0; i < messages.Count; i++)
		{
			// Before each new cell is added, the oldest is recycled once the cap is reached: with
			// a cap of 50 and 50 cells, adding 3 recycles the first 3.
			if (uiChatCells.Count >= SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax)
			{
				ObjectPool.Recycle(uiChatCells[0].gameObject);
				uiChatCells.RemoveAt(0);
			}

			UiChatCell uiChatCell = ObjectPool.Spawn(uiChatCellPrefab, contentTransform).GetComponent<UiChatCell>();
			// The scale is reset to one on every spawned cell.
			uiChatCell.transform.localScale = Vector3.one;
			uiChatCell.Set(messages[i]);
			uiChatCell.onClickButton = OnClickMessage;
			uiChatCells.Add(uiChatCell);
		}

		SingletonMonoBehaviour<ChatController>.Instance.ClearBufferMessages(chatType);

		StartCoroutine(ScrollToBottom());
	}

	private void OnClickMessage(int value)
	{
		if (onClickMessage != null)
		{
			onClickMessage(value);
		}
	}

	private IEnumerator ScrollToBottom()
	{
        // Two end-of-frame waits delay the scroll until the new cells have had frames to be laid
        // out; 0 is the bottom of a vertical ScrollRect.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        scrollRect.verticalNormalizedPosition = 0;

        yield return null;
	}
}
