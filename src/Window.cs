using System;
using UnityEngine;

/// <summary>
/// Base of every window. Show and Hide play the animator's ShowAnimation and HideAnimation; their
/// animation events call OnEndShowAnimation and OnEndHideAnimation. Without animation both ends
/// run at once. WindowManager keeps the open windows in the order they were shown.
/// </summary>
public class Window : MonoBehaviour
{
    public Action onEndShowAnimation;

    [SerializeField]
    private Animator animator;

    private int showHash = Animator.StringToHash("ShowAnimation");
    private int hideHash = Animator.StringToHash("HideAnimation");

    public virtual void Show(bool animation = true)
    {
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
        WindowManager.Instance.AddTurn(this);

        if (animation)
        {
            animator.enabled = true;
            animator.Play(showHash, -1, 0f);
            animator.Update(0f);
        }
        else
        {
            OnEndShowAnimation();
        }
    }

    public virtual void Hide(bool animation = true)
    {
        WindowManager.Instance.RemoveTurn(this);

        // A window that is already hidden cannot play its hide animation, so it only stays hidden.
        if (animation && gameObject.activeInHierarchy)
        {
            animator.enabled = true;
            animator.Play(hideHash, -1, 0f);
            animator.Update(0f);
        }
        else
        {
            OnEndHideAnimation();
        }
    }

    public bool IsShow()
    {
        return gameObject.activeSelf;
    }

    public virtual void OnClickCloseButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
        Hide();
    }

    public virtual void OnEndShowAnimation()
    {
        if (onEndShowAnimation != null)
        {
            onEndShowAnimation();
        }
    }

    public virtual void OnEndHideAnimation()
    {
        animator.enabled = false;
        gameObject.SetActive(false);
    }
}
