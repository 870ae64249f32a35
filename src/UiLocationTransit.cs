/*
 * Plays the in and out transition animations between locations, with the location name on screen.
 * OnEndInAnimation and OnEndOutAnimation finish a run: they raise the matching event and turn the
 * animator off, which makes IsAnimation return false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiLocationTransit : MonoBehaviour
{
    public event Action onEndInAnimation;
    public event Action onEndOutAnimation;

    [SerializeField]
    private Animator animator;
    [SerializeField]
    private Text nameText;

    private int inHash = Animator.StringToHash("InAnimation");
    private int outHash = Animator.StringToHash("OutAnimation");

    public void SetLocationName(string value)
    {
        nameText.text = value;
    }

    public bool IsAnimation()
    {
        return animator.enabled;
    }

    public void InAnimation()
    {
        gameObject.SetActive(true);
        animator.enabled = true;
        animator.Play(inHash, -1, 0);
        // Update(0) applies the clip's first frame at once, so no stale pose is shown for a frame.
        animator.Update(0);
    }

    public void OutAnimation()
    {
        gameObject.SetActive(true);
        animator.enabled = true;
        animator.Play(outHash, -1, 0);
        animator.Update(0);
    }

    public void OnEndInAnimation()
    {
        if (onEndInAnimation != null)
        {
            onEndInAnimation.Invoke();
        }
        animator.enabled = false;
        // This clears only the other event's listeners. The in-animation listeners stay subscribed
        // and fire again at the end of the next in animation.
        onEndOutAnimation = null;
    }

    public void OnEndOutAnimation()
    {
        if (onEndOutAnimation != null)
        {
            onEndOutAnimation.Invoke();
        }
        gameObject.SetActive(false);
        animator.enabled = false;
        onEndInAnimation = null;
    }
}
