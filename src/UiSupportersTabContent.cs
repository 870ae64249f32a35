/*
 * Tab listing every supporter in a scroll table. Init clones one UiSupporterCell per configured
 * supporter, binds each by index to SupporterManager.SupporterData, then removes the template.
 * Gold changes, deaths and recoveries always flag the table for an update. Crystal changes do so
 * only when some supporter's state depends on crystals.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiSupportersTabContent : UiTabContent
{
	[SerializeField]
	UiScrollTable uiScrollTable;

	[SerializeField]
	UiSupporterCell uiSupporterCellPrefab;

	void OnEnable()
	{
		GameController.onGoldChanged += OnGoldChanged;
		GameController.onCrystalsChanged += OnCrystalsChanged;
		GameController.onSupporterDead += OnSupporterDead;
		GameController.onSupporterRecover += OnSupporterRecover;
	}

	void OnDisable()
	{
		GameController.onGoldChanged -= OnGoldChanged;
		GameController.onCrystalsChanged -= OnCrystalsChanged;
		GameController.onSupporterDead -= OnSupporterDead;
		GameController.onSupporterRecover -= OnSupporterRecover;
	}

	void OnGoldChanged(double value)
	{
		UpdateContent();
	}

	void OnCrystalsChanged(long value)
	{
		// Crystals only price recovery, so an update is needed only if some available supporter is
		// dead. The loop stops at the first one found.
		foreach (var supporterData in SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData)
		{
			if (supporterData.IsAvaliable && !supporterData.IsAlive)
			{
				UpdateContent();
				break;
			}
		}
	}

	void OnSupporterDead(int value)
	{
		UpdateContent();
	}

	void OnSupporterRecover(int value)
	{
		UpdateContent();
	}

	protected override void Init()
	{
		base.Init();
		uiScrollTable.Init();

		// SupporterData must have at least supporterCount entries, since element i is read for
		// each cell.
		var list = new UiSupporterCell[SingletonScriptableObject<GameConfig>.Instance.supporterCount];

		for (int i = 0; i < list.Length; i++)
		{
			list[i] = Instantiate(uiSupporterCellPrefab, uiSupporterCellPrefab.transform.parent);
			list[i].Init(SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[i]);
		}

		Destroy(uiSupporterCellPrefab.gameObject);
		uiScrollTable.uiScrollCells.AddRange(list);
		uiScrollTable.ForcedUpdateCells();
	}

	public override void UpdateContent()
	{
		base.UpdateContent();
		uiScrollTable.NeedUpdate();
	}
}
