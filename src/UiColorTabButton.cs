/*
 * Tab button that runs the base activation and then tints both its image and its label, choosing
 * the on or off pair of colors from the flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiColorTabButton : UiTabButton
{
    [SerializeField] private Text text;
    [SerializeField] private Color onColor;
    [SerializeField] private Color offColor;
    [SerializeField] private Color onTextColor;
    [SerializeField] private Color offTextColor;

    public override void SetActive(bool value)
    {
        base.SetActive(value);

        if (value)
        {
            image.color = onColor;
            text.color = onTextColor;
        }
        else
        {
            image.color = offColor;
            text.color = offTextColor;
        }
    }
}
