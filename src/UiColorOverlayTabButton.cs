/*
 * Tab button that only tints its image, onColor when active and offColor when not, replacing the
 * base SetActive.
 */
using UnityEngine;

public class UiColorOverlayTabButton : UiTabButton
{
    [SerializeField] private Color onColor;
    [SerializeField] private Color offColor;

    public override void SetActive(bool value)
    {
        image.color = value ? onColor : offColor;
    }
}
