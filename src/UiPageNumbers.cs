/*
 * Pager that keeps a fixed pool of uiPageNumberMax buttons and shows a sliding window of page
 * numbers around the current page. Init builds the pool once. InitData then sets the page count
 * and hides unused slots, and SetCurrentPageNumber renumbers the slots. A click on a slot other
 * than the current one passes that slot's page number to onClickButton.
 */
using System;
using UnityEngine;

public class UiPageNumbers : MonoBehaviour
{
    public Action<int> onClickButton;

    public int CurrentPageNumber { get; private set; }

    [SerializeField]
    private UiPageNumber uiPageNumberPrefab;
    [SerializeField]
    private int uiPageNumberMax;

    private UiPageNumber[] uiPageNumbers;
    private int itemCount;
    private int pageCount;

    public void Init()
    {
        uiPageNumbers = new UiPageNumber[uiPageNumberMax];
        for (int i = 0; i < uiPageNumbers.Length; i++)
        {
            uiPageNumbers[i] = Instantiate(uiPageNumberPrefab, uiPageNumberPrefab.transform.parent);
            uiPageNumbers[i].Index = i;
            uiPageNumbers[i].onClickButton = OnClickPageNumber;
            uiPageNumbers[i].gameObject.SetActive(false);
        }
        Destroy(uiPageNumberPrefab.gameObject);
    }

    public void InitData(int itemCount, int itemPerPageCount)
    {
        this.itemCount = itemCount;
        // Pages are counted from 1 and rounded up, so 25 items at 10 per page give 3 pages.
        // itemPerPageCount must be positive.
        pageCount = Mathf.CeilToInt((float)itemCount / (float)itemPerPageCount);

        for (int i = 0; i < uiPageNumbers.Length; i++)
        {
            uiPageNumbers[i].gameObject.SetActive(i < pageCount);
        }
    }

    public void SetCurrentPageNumber(int number)
    {
        Debug.Log("SetCurrentPageNumber: " + number);

        CurrentPageNumber = number;

        int firstNumber;
        // Example with 5 slots (offset 2) and 20 pages: page 2 gives a first number of 1 (slots
        // 1–5), and page 10 gives 8 (slots 8–12). Page 19 gives 16 (slots 16–20), so the last slot
        // ends on the final page.
        int offset = uiPageNumberMax / 2;

        if (pageCount <= uiPageNumberMax || number <= offset)
        {
            firstNumber = 1;
        }
        else if (number > pageCount - offset)
        {
            firstNumber = pageCount - uiPageNumberMax + 1;
        }
        else
        {
            firstNumber = number - offset;
        }

        // Slots hidden by InitData are renumbered too, but they stay hidden.
        for (int i = 0; i < uiPageNumbers.Length; i++)
        {
            uiPageNumbers[i].Number = firstNumber + i;
            uiPageNumbers[i].Active = uiPageNumbers[i].Number == CurrentPageNumber;
        }
    }

    private void OnClickPageNumber(int index)
    {
        // Clicking the current page does nothing.
        if (uiPageNumbers[index].Active)
        {
            return;
        }

        if (onClickButton != null)
        {
            onClickButton.Invoke(uiPageNumbers[index].Number);
        }
    }
}
