/*
 * Siege button whose look follows the siege state. ApplyStatus resets the timer, loading and
 * highlight, then shows a loading state that blocks clicks once the siege has ended. While a siege
 * runs, a per-second tick shows a countdown and turns the highlight off during the attack
 * cooldown, or turns it on when an attack is available. The tick reads the siege cached by Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiSiegeButton : MonoBehaviour
{
    [SerializeField]
    private Scale scale;
    [SerializeField]
    private Text timerText;
    [SerializeField]
    private GameObject shineGO;
    [SerializeField]
    private GameObject loadingGO;
    [SerializeField]
    private Button button;

    private Siege siege;

    private void OnEnable()
    {
        TimeManager.onEverySecondUpdate += OnTimerUpdate;
    }

    private void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= OnTimerUpdate;
    }

    private void OnTimerUpdate()
    {
        if (siege.Status == E_SiegeStatus.Start)
        {
            // Cooldown applies only while the rollback time, compared in UTC ticks, is still ahead
            // and attacks remain. With no attacks left, the highlight is on even before the
            // rollback time.
            if (DateTime.UtcNow.Ticks < siege.RollbackSiegeAttackDateTime && (int)siege.RemainsAttack > 0)
            {
                timerText.gameObject.SetActive(true);
                // Remaining seconds until the rollback time, formatted by the ToTimeFormat
                // extension.
                timerText.text = SystemExtensions.ToDateTime(siege.RollbackSiegeAttackDateTime).Subtract(DateTime.UtcNow).TotalSeconds.ToTimeFormat();
                SetActive(false);
            }
            else
            {
                timerText.gameObject.SetActive(false);
                SetActive(true);
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        siege = SingletonResources<DataCenter>.Instance.SiegeManager.Siege;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ApplyStatus(E_SiegeStatus status)
    {
        SetShowTimer(false);
        SetShowLoading(false);
        SetActive(false);

        switch (status)
        {
            case E_SiegeStatus.Wait:
                break;

            case E_SiegeStatus.Start:
                break;

            case E_SiegeStatus.End:
                SetShowLoading(true);
                break;
        }
    }

    private void SetShowTimer(bool value)
    {
        timerText.gameObject.SetActive(value);
    }

    private void SetShowLoading(bool value)
    {
        loadingGO.SetActive(value);
        // Loading and clickability are tied: the button is clickable exactly when loading is
        // hidden.
        button.interactable = !value;
    }

    /// <summary>
    /// The highlight is the Scale effect plus the shine object, switched together.
    /// </summary>
    private void SetActive(bool value)
    {
        scale.SetEnabled(value);
        shineGO.SetActive(value);
    }
}
