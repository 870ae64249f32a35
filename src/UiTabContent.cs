/*
 * Base class for a tab page. Show activates the page and runs Init on first use, then
 * UpdateContent on later calls. Overrides of Init must call base.Init to set isInit. An optional
 * nested UiTabs is initialized, or reset to its default tab.
 */
using UnityEngine;

public class UiTabContent : MonoBehaviour
{
	[SerializeField]
	UiTabs subUiTabs; // Maybe null

	protected bool isInit;

	public bool IsInit
	{
		get
		{
			return isInit;
		}
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);

		if (subUiTabs != null)
		{
			if (!subUiTabs.IsInit)
			{
				subUiTabs.Init();
			}
			else
			{
				// Reopening resets the nested tabs to their default index rather than the last one
				// chosen.
				subUiTabs.SetActiveTabIndex(subUiTabs.DefaultActiveTabIndex);
			}
		}

		if (!isInit)
		{
			Init();
		}
		else
		{
			UpdateContent();
		}
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);

		if (subUiTabs != null)
		{
			subUiTabs.Hide();
		}
	}

	protected virtual void Init()
	{
		isInit = true;
	}

	public virtual void UpdateContent()
	{
	}
}
