/*
 * Tab for the in-game store items, those with group index 0, plus the fixed add-friends cell. Init
 * clones one UiStoreCell per matching item into a scroll table. After that, crystal changes,
 * active skill use and ad availability changes each flag the table for an update, since all three
 * can change buy button states.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiStoreVirtualTabContent : UiTabContent
{
	[SerializeField]
	UiScrollTable uiScrollTable;

	[SerializeField]
	UiStoreAddFriendsCell uiStoreAddFriendsCell;

	[SerializeField]
	UiStoreCell uiStoreCellPrefab;

	void OnEnable()
	{
		GameController.onCrystalsChanged += OnCrystalsChanged;
		GameController.onUseActiveSkill += OnUseActiveSkill;
		AdsController.onVideoAvailableChanged += OnChangeVideoAvailability;
	}

	void OnDisable()
	{
		GameController.onCrystalsChanged -= OnCrystalsChanged;
		GameController.onUseActiveSkill -= OnUseActiveSkill;
		AdsController.onVideoAvailableChanged -= OnChangeVideoAvailability;
	}

	void OnCrystalsChanged(long value)
	{
		UpdateContent();
	}

	void OnUseActiveSkill(int id)
	{
		UpdateContent();
	}

	void OnChangeVideoAvailability(bool value)
	{
		UpdateContent();
	}

	protected override void Init()
	{
		base.Init();
		uiScrollTable.Init();

		uiStoreAddFriendsCell.Init();

		List<UiStoreCell> list = new List<UiStoreCell>();

		for (int i = 0; i < SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems.Length; i++)
		{
			if (SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems[i].groupIndex == 0)
			{
				var cell = Instantiate(uiStoreCellPrefab, uiStoreCellPrefab.transform.parent);
				cell.Init(SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems[i]);
				list.Add(cell);
			}
		}

		Destroy(uiStoreCellPrefab.gameObject);
		// The clones join the table after the template is destroyed, and ForcedUpdateCells runs
		// their first refresh immediately.
		uiScrollTable.uiScrollCells.AddRange(list.ToArray());
		uiScrollTable.ForcedUpdateCells();
	}

	public override void UpdateContent()
	{
		base.UpdateContent();
		// Unlike Init, this only calls NeedUpdate rather than ForcedUpdateCells.
		uiScrollTable.NeedUpdate();
	}
}
