/*
 * A chest widget driven by an Animator with an open state and a drop state. Init holds the open
 * animation at its first frame and clears the particles; DropAndOpen or Open then restart a state
 * from time 0 at normal speed. OnStartParticle and OnEndOpenAnimation are public hooks with no
 * parameters. The second one plays a sound and raises onEndOpenAnimation. Clicks report the index
 * given at Init through onClickButton.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiChest : MonoBehaviour
{
    public Action<int> onClickButton;
    public Action onEndOpenAnimation;

    [SerializeField] private Button button;
    [SerializeField] private new ParticleSystem particleSystem;
    [SerializeField] private Image rewardImage;
    [SerializeField] private Animator animator;

    private int index;
    /// <summary>
    /// State hashes are computed once per instance and reused by every Play call.
    /// </summary>
    private int openHash = Animator.StringToHash("OpenAnimation");
    private int dropHash = Animator.StringToHash("DropAnimation");

    public bool Interactable
    {
        get
        {
            return button.interactable;
        }
        set
        {
            button.interactable = value;
        }
    }

    public void Init(int index = 0)
    {
        this.index = index; 
        // Speed 0 followed by Update(0) applies the first frame of the open state at once and
        // holds it there.
        animator.speed = 0;
        animator.Play(openHash, -1, 0f);
        animator.Update(0f);
        particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    public void DropAndOpen(Sprite sprite = null)
    {
        // A null sprite leaves the reward image as it was.
        if (sprite != null)
        {
            rewardImage.sprite = sprite;
        }
        // Clears any particles still alive from an earlier open before the drop starts.
        particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        animator.speed = 1;
        animator.Play(dropHash, -1, 0f);
        animator.Update(0f);
    }

    public void Open(Sprite sprite = null)
    {
		
        AudioManager.Instance.PlaySound ("Sounds/OpenChest");
        if (sprite != null)
        {
            rewardImage.sprite = sprite;
        }
        animator.speed = 1;
        animator.Play(openHash, -1, 0f);
        animator.Update(0f);
    }

    public void OnClickButton()
    {
        Debug.Log("OnClickButton");
        AudioManager.Instance.PlaySound("Sounds/Click");
        if (onClickButton != null)
        {
            // Passes the stored index, so one handler can tell several chests apart.
            onClickButton(index);
        }
    }

    public void OnEndDropAnimation()
    {

    }

    public void OnStartParticle()
    {
        particleSystem.Play();
    }
    
    public void OnEndOpenAnimation()
    {
        AudioManager.Instance.PlaySound("Sounds/BuyArtifact");
        if (onEndOpenAnimation != null)
        {
            onEndOpenAnimation();
        }
    }
}
