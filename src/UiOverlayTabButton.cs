/*
 * Tab button whose active state only toggles an overlay object; it does not call the base
 * SetActive.
 */
using UnityEngine;

public class UiOverlayTabButton : UiTabButton
{
    [SerializeField]
    private GameObject overlayGO;

    public override void SetActive(bool value)
    {
        overlayGO.SetActive(value);
    }
}
