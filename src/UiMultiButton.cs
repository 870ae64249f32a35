/*
 * A pair of buy buttons. When SetAllowMultipleButton(true) is set, a click on the first button
 * reveals the second. The second hides again after 1.5 seconds without clicks. A click on either
 * button restarts that timer, and each click is forwarded to its own callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiMultiButton : MonoBehaviour
{
    /// <summary>
    /// Seconds the second button stays visible after the last click.
    /// </summary>
    private const float SHOW_DURATION = 1.5f;

    public Action onClickFirstButton;
    public Action onClickSecondButton;

    /// <summary>
    /// buyButtons needs at least two entries. Index 1 is the button the timer shows and hides.
    /// </summary>
    [SerializeField]
    private Button[] buyButtons;
    [SerializeField]
    private Text[] buyButtonTexts;

    private bool allowMultipleButton;
    private Timer timer;

    /// <summary>
    /// Disabling only drops the timer. The second button keeps its current visibility, and the next
    /// first-button click starts a fresh timer.
    /// </summary>
    private void OnDisable()
    {
        if (timer != null)
        {
            timer.Stop();
        }
        timer = null;
    }

    public void Init()
    {
        SetAllowMultipleButton(false);
    }

    public void SetAllowMultipleButton(bool value)
    {
        allowMultipleButton = value;
        if (!allowMultipleButton)
        {
            buyButtons[1].gameObject.SetActive(false);
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
        }
    }

    public void SetInteractable(int index, bool value)
    {
        buyButtons[index].interactable = value;
    }

    public void SetText(int index, string value)
    {
        buyButtonTexts[index].text = value;
    }

    private void OnTimerComplete()
    {
        buyButtons[1].gameObject.SetActive(false);
        if (timer != null)
        {
            timer.Stop();
            timer = null;
        }
    }

    public void OnClickFirstButton()
    {
        if (allowMultipleButton)
        {
            if (timer != null)
            {
                timer.Restart();
            }
            else if (buyButtons[1].interactable)
            {
                buyButtons[1].gameObject.SetActive(true);
                timer = new Timer(SHOW_DURATION, OnTimerComplete);
            }
        }

        if (onClickFirstButton != null)
        {
            onClickFirstButton.Invoke();
        }
    }

    public void OnClickSecondButton()
    {
        if (timer != null)
        {
            timer.Restart();
        }

        if (onClickSecondButton != null)
        {
            onClickSecondButton.Invoke();
        }
    }
}
