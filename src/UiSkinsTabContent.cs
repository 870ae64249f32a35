/*
 * Skins tab for one configured skin type. Init clones one cell per skin from the prefab, gives
 * each cell the tab's click callbacks, and refreshes all cells. While the tab is enabled, changes
 * to crystals or event points refresh every cell, so buy buttons track what the player can afford.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UiSkinsTabContent : UiTabContent
{
    private void OnEnable()
    {
        GameController.onCrystalsChanged += OnCrystalsChanged;
        GameController.onEventPointChanged += OnEventPointChanged;
    }

    private void OnDisable()
    {
        GameController.onCrystalsChanged -= OnCrystalsChanged;
        GameController.onEventPointChanged -= OnEventPointChanged;
    }

    private void OnCrystalsChanged(long value)
    {
        UpdateContent();
    }

    private void OnEventPointChanged(int value)
    {
        UpdateContent();
    }

    [SerializeField]
    private E_SkinType skinType;
    [SerializeField]
    private UiSkinCell uiSkinCellPrefab;

    public Action<int> onClickSelectButton;
    public Action<int> onClickButton;

    private UiSkinCell[] uiSkinCells;

    protected override void Init()
    {
        base.Init();

        List<UiSkinCell> uiSkinCellList = new List<UiSkinCell>();
        Skin[] skins = SingletonResources<DataCenter>.Instance.SkinManager.GetSkins(skinType);
        for (int i = 0; i < skins.Length; i++)
        {
            UiSkinCell uiSkinCell = Instantiate(uiSkinCellPrefab, uiSkinCellPrefab.transform.parent);
            uiSkinCell.Init(skins[i]);
            // The callbacks are copied into each cell during Init. onClickSelectButton and
            // onClickButton must therefore be assigned before Init, because later assignments do
            // not reach the cells.
            uiSkinCell.onClickSelectButton = onClickSelectButton;
            uiSkinCell.onClickButton = onClickButton;
            uiSkinCellList.Add(uiSkinCell);
        }
        uiSkinCells = uiSkinCellList.ToArray();
        // The prefab is only a template under the same parent, so it is removed after cloning.
        Destroy(uiSkinCellPrefab.gameObject);

        UpdateContent();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();

        // Redraws every cell immediately. Each cell rereads its owned state, the worn skin and the
        // balances.
        for (int i = 0; i < uiSkinCells.Length; i++)
        {
            uiSkinCells[i].UpdateCell();
        }
    }
}
