/*
 * Base cell for UiScrollTable. It carries a dirty flag that UpdateCell clears, and it counts as
 * visible only when it is active and its canvas renderer is not culled.
 */
using UnityEngine;

public class UiScrollCell : MonoBehaviour
{
    public bool IsNeedUpdate { get; set; }
    public bool IsVisible
    {
        get
        {
            return gameObject.activeSelf && !canvasRenderer.cull;
        }
    }

    [SerializeField]
    private CanvasRenderer canvasRenderer;

    public virtual void UpdateCell()
    {
        IsNeedUpdate = false;
    }
}
