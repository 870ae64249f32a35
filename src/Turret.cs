using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The turret of active skill 0. Show sets its power, the share of the hero's damage each of its
/// shots deals, and it attacks until Hide; each shot shows damageEffectCount numbers.
/// </summary>
public class Turret : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private ObscuredInt damageEffectCount = 1;

    private int showHash = Animator.StringToHash("ShowAnimation");
    private int hideHash = Animator.StringToHash("HideAnimation");

    public bool IsAttak { get; private set; }

    public ObscuredFloat DamageModifier { get; private set; }

    public ObscuredInt DamageEffectCount
    {
        get { return damageEffectCount; }
    }

    public void Show(float power)
    {
        DamageModifier = power;
        IsAttak = true;

        gameObject.SetActive(true);
        animator.enabled = true;
        animator.Play(showHash, -1, 0f);
        animator.Update(0f);
    }

    public void Hide()
    {
        IsAttak = false;

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        animator.enabled = true;
        animator.Play(hideHash, -1, 0f);
        animator.Update(0f);
    }

    /// <summary>
    /// Called by the hide animation's event.
    /// </summary>
    public void OnEndHideAnimation()
    {
        // A Show during the hide animation keeps the turret.
        if (IsAttak)
        {
            return;
        }

        animator.enabled = false;
        gameObject.SetActive(false);
    }
}
