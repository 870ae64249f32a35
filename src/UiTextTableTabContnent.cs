/*
 * Fills a table from UiTextCell data using a pool of cells cloned from a hidden template.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiTextTableTabContnent : UiTabContent
{
    [SerializeField]
    private UiTextCell uiTextCellPrefab;

    [SerializeField]
    private GameObject emptyGO;

    private List<UiTextCell> uiTextCells = new List<UiTextCell>();

    protected override void Init()
    {
        base.Init();
        // The prefab serves only as a hidden template; clones are placed under its parent.
        uiTextCellPrefab.gameObject.SetActive(false);
    }

    public void SetData(UiTextCell.Data[] datas)
    {
        // Every pooled cell is hidden first, then the first datas.Length cells are reused and
        // clones are made only when the pool runs short: a pool of 5 with 3 rows shows 3 and
        // leaves 2 hidden.
        for (int i = 0; i < uiTextCells.Count; i++)
        {
            uiTextCells[i].gameObject.SetActive(false);
        }

        if (datas.Length > 0)
        {
            emptyGO.SetActive(false);
            for (int i = 0; i < datas.Length; i++)
            {
                if (uiTextCells.Count <= i)
                {
                    var uiTextCell = Instantiate(uiTextCellPrefab, uiTextCellPrefab.transform.parent);
                    uiTextCells.Add(uiTextCell);
                }
                uiTextCells[i].gameObject.SetActive(true);
                uiTextCells[i].Set(datas[i]);
            }
        }
        else
        {
            emptyGO.SetActive(true);
        }
    }
}
