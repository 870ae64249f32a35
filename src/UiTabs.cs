/*
 * Tab group that keeps one UiTabContent visible at a time. Buttons and contents are paired by
 * array index, and the loops run over uiTabButtons, so uiTabContents needs at least as many
 * entries. Init shows the default tab only on its first call.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiTabs : MonoBehaviour
{
	[SerializeField]
	protected int defaultActiveTabIndex;

	[SerializeField]
	protected UiTabButton[] uiTabButtons;

	[SerializeField]
	protected UiTabContent[] uiTabContents;

	public int ActiveTabIndex
	{
		get; private set;
	}

	public UiTabContent[] TabContents
	{
		get
		{
			return uiTabContents;
		}
	}

	public UiTabContent ActiveTabContent
	{
		get
		{
			return uiTabContents[ActiveTabIndex];
		}
	}

	protected bool isInit;

	public bool IsInit
	{
		get
		{
			return isInit;
		}
	}

	public int DefaultActiveTabIndex
	{
		get
		{
			return defaultActiveTabIndex;
		}
	}

	public virtual void Init()
	{
		if (!isInit)
		{
			isInit = true;
			SetActiveTabIndex(defaultActiveTabIndex);
		}
	}

	public virtual void SetActiveTabIndex(int index)
	{
		// The index is stored before any page is shown, so ActiveTabContent already returns the
		// new page while its Show runs.
		ActiveTabIndex = index;

		for (int i = 0; i < uiTabButtons.Length; i++)
		{
			if (index == i)
			{
				uiTabButtons[i].SetActive(true);
				uiTabContents[i].Show();
			}
			else
			{
				uiTabButtons[i].SetActive(false);
				uiTabContents[i].Hide();
			}
		}
	}

	public void Hide()
	{
		for (int i = 0; i < uiTabButtons.Length; i++)
		{
			uiTabButtons[i].SetActive(false);
			uiTabContents[i].Hide();
		}
	}

	public void UpdateActiveTabContent()
	{
		uiTabContents[ActiveTabIndex].UpdateContent();
	}

	public void OnClickTabButton(int index)
	{
		// Clicking the already active tab does nothing, not even the click sound.
		if (ActiveTabIndex == index)
		{
			return;
		}

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
		SetActiveTabIndex(index);
	}
}
