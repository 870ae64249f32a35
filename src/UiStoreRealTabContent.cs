/*
 * Tab listing the real-money store items, those with group index 1. Cells are built only once the
 * purchase handler is initialized: either in Init, or when its onInitialized event fires. Until
 * then, UpdateContent shows a refresh button that restarts initialization, together with a loading
 * indicator. Events for collected items and for init success or failure are subscribed only while
 * the tab is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class UiStoreRealTabContent : UiTabContent
{
	[SerializeField]
	GameObject loadingGO;

	[SerializeField]
	Button refreshButton;

	[SerializeField]
	Button restoreButton;

    [SerializeField]
    UiStoreCell uiStoreCellPrefab;

    /// <summary>
    /// Starts as an empty array, so UpdateContent can loop over it before any cells exist.
    /// </summary>
    UiStoreCell[] uiStoreCells = new UiStoreCell[0];

	void OnEnable()
	{
		GameController.onCollectStoreItem += OnCollectStoreItem;
		PurchaseHandler.onInitialized += OnStoreInitialized;
		PurchaseHandler.onInitializeFailed += OnInitializeFailed;
	}

	void OnDisable()
	{
		GameController.onCollectStoreItem -= OnCollectStoreItem;
		PurchaseHandler.onInitialized -= OnStoreInitialized;
		PurchaseHandler.onInitializeFailed -= OnInitializeFailed;
	}

	void OnCollectStoreItem(int value)
	{
		UpdateContent();
	}

	void OnStoreInitialized()
	{
		StoreItemInits();
		UpdateContent();
	}

	void OnInitializeFailed()
	{
		UpdateContent();
	}

	protected override void Init()
	{
		base.Init();

        // The template is hidden so it does not appear as a stray cell while the store is still
        // initializing.
        uiStoreCellPrefab.gameObject.SetActive(false);

		if (SingletonMonoBehaviour<PurchaseHandler>.Instance.IsInitialized())
		{
			StoreItemInits();
		}
	}

	void StoreItemInits()
	{
        List < UiStoreCell > cells = new List<UiStoreCell>();

		foreach (StoreItem storeItem in SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems)
		{
			if (storeItem.groupIndex == 1)
			{
                Product product = SingletonMonoBehaviour<PurchaseHandler>.Instance.GetProduct(storeItem.productId);
                // Copies the product's localized price string onto the item; UiStoreCell.Init
                // shows it for Real-currency items.
                storeItem.DisplayPrice = product.metadata.localizedPriceString;

                var temp = Instantiate (uiStoreCellPrefab, uiStoreCellPrefab.transform.parent);
                temp.Init(storeItem);
                cells.Add(temp);
			}
		}

        uiStoreCells = cells.ToArray();

        // Removing the template leaves only the cloned cells under the shared parent.
        Destroy(uiStoreCellPrefab.gameObject);
		UpdateContent();
	}

	public override void UpdateContent()
	{
		base.UpdateContent();
		// Everything is hidden first. Then either the restore button and the cells, or the refresh
		// button, are turned back on depending on initialization.
		loadingGO.SetActive(false);
		refreshButton.gameObject.SetActive(false);
		restoreButton.gameObject.SetActive(false);

		if (SingletonMonoBehaviour<PurchaseHandler>.Instance.IsInitialized())
		{
			if (SingletonMonoBehaviour<PurchaseHandler>.Instance.NeedRestoreButton())
			{
				restoreButton.gameObject.SetActive(true);
			}

            for (int i = 0; i < uiStoreCells.Length; i++)
            {
                uiStoreCells[i].gameObject.SetActive(true);
                uiStoreCells[i].UpdateCell();
            }
		}
		else
		{
			refreshButton.gameObject.SetActive(true);
		}
	}

	public void OnClickRefreshButton()
	{
		SingletonMonoBehaviour<PurchaseHandler>.Instance.InitializePurchasing();
		// The loading indicator stays visible until onInitialized or onInitializeFailed triggers
		// UpdateContent, which hides it again.
		loadingGO.SetActive(true);
		refreshButton.gameObject.SetActive(false);
	}

	public void OnClickRestoreButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
		GameController.Instance.RestoreTransactions();
	}
}
