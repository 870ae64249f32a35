/*
 * Tab button that, on top of the base active state, resizes and moves its rectangle between
 * configured on and off layouts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiMenuTabButton : UiTabButton
{
    [SerializeField]
    private RectTransform rectTransform;
    [SerializeField]
    private Vector2 onSize;
    [SerializeField]
    private Vector2 onPosition;
    [SerializeField]
    private Vector2 offSize;
    [SerializeField]
    private Vector2 offPosition;

    public override void SetActive(bool value)
    {
        base.SetActive(value);

        if (value)
        {
            rectTransform.sizeDelta = onSize;
            rectTransform.anchoredPosition = onPosition;
            // Moving the tab to the last sibling draws the selected tab above its neighbours,
            // where its larger on size can overlap them.
            rectTransform.SetAsLastSibling();
        }
        else
        {
            rectTransform.sizeDelta = offSize;
            rectTransform.anchoredPosition = offPosition;
        }
    }
}
