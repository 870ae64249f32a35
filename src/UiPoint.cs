/*
 * Places a pointer marker at an anchored position and plays a swipe or a click animation on it
 * from the start. Hide deactivates the marker and stops its animator.
 */
using UnityEngine;

public class UiPoint : MonoBehaviour
{
    [SerializeField]
    private RectTransform rectTransform;
    [SerializeField]
    private Animator animator;

    private int swipeHash = Animator.StringToHash("SwipeAnimation");
    private int clickHash = Animator.StringToHash("ClickAnimation");

    /// <summary>
    /// The anchors set the reference point for the positions passed to ShowSwipe and ShowClick, so
    /// set them first.
    /// </summary>
    public void SetAnchor(Vector2 anchorMin, Vector2 anchorMax)
    {
        rectTransform.anchorMin = anchorMin;
        rectTransform.anchorMax = anchorMax;
    }

    public void ShowSwipe(Vector2 position)
    {
        gameObject.SetActive(true);
        rectTransform.anchoredPosition = position;
        animator.enabled = true;
        animator.Play(swipeHash, -1, 0);
        // Applying the first frame immediately stops the marker from showing a previous
        // animation's last pose for a frame.
        animator.Update(0);
    }

    public void ShowClick(Vector2 position)
    {
        gameObject.SetActive(true);
        rectTransform.anchoredPosition = position;
        animator.enabled = true;
        animator.Play(clickHash, -1, 0);
        animator.Update(0);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        animator.enabled = false;
    }
}
