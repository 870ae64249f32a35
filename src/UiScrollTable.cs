/*
 * Lazy refresh for a scrolling list. NeedUpdate marks the table; LateUpdate then redraws the
 * visible cells and flags the rest as dirty. Scrolling redraws dirty cells once they become
 * visible, while ForcedUpdateCells redraws every cell regardless of visibility.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiScrollTable : MonoBehaviour
{
    public List<UiScrollCell> uiScrollCells;
    public bool isNeedNextCellUpdate;

    public ScrollRect ScrollRect { get; set; }
    public bool IsNeedUpdate { get; set; }

    private void LateUpdate()
    {
        if (IsNeedUpdate)
        {
            // The flag is cleared first, so a NeedUpdate raised during the refresh waits for the
            // next frame.
            IsNeedUpdate = false;
            ForcedUpdateVisibleCells();
        }
    }

    public virtual void Init()
    {
        uiScrollCells = new List<UiScrollCell>();

        ScrollRect = GetComponent<ScrollRect>();
        // A ScrollRect must be on the same object. Init also replaces the cell list, so cells must
        // be added after it.
        ScrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
    }

    private void OnScrollRectValueChanged(Vector2 value)
    {
        for (int i = 0; i < uiScrollCells.Count; i++)
        {
            if (uiScrollCells[i].IsVisible && uiScrollCells[i].IsNeedUpdate)
            {
                uiScrollCells[i].UpdateCell();
            }
        }
    }

    public void NeedUpdate()
    {
        IsNeedUpdate = true;
    }

    public virtual void ForcedUpdateVisibleCells()
    {
        bool isNeedNext = false;

        for (int i = 0; i < uiScrollCells.Count; i++)
        {
            // Every cell is flagged here. UpdateCell clears the flag for the cells redrawn now.
            uiScrollCells[i].IsNeedUpdate = true;
            if (uiScrollCells[i].IsVisible)
            {
                uiScrollCells[i].UpdateCell();
                isNeedNext = true;
            }
            else if (isNeedNextCellUpdate && isNeedNext)
            {
                uiScrollCells[i].UpdateCell();
                isNeedNext = false;
            }
        }
    }

    public virtual void ForcedUpdateCells()
    {
        for (int i = 0; i < uiScrollCells.Count; i++)
        {
            uiScrollCells[i].UpdateCell();
        }
    }
}
