/*
 * Entry button for events. ApplyStatus first turns off the timer, loading and highlight, then
 * turns one back on by status. Start shows the countdown to members and the scale-and-shine
 * highlight to non-members; End shows loading and disables the button; Wait shows none. While
 * enabled, it refreshes the countdown every second when CheckIsMember passes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiEventButton : MonoBehaviour
{
    [SerializeField]
    private Scale scale;
    [SerializeField]
    private Text  timerText;
    [SerializeField]
    private GameObject  shineGO;
    [SerializeField]
    private GameObject  loadingGO;
    [SerializeField]
    private Button  button;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ApplyStatus(E_EventStatus eventStatus)
    {
        // Resetting everything first means each status only has to switch on its own parts.
        SetShowTimer(false);
        SetShowLoading(false);
        SetActive(false);

        switch (eventStatus)
        {
            case E_EventStatus.Wait:
                break;
            case E_EventStatus.Start:
                if (DataCenter.Instance.EventManager.CurrentEvent.IsMemeber)
                {
                    SetShowTimer(true);
                }
                else
                {
                    SetActive(true);
                }
                break;
            case E_EventStatus.End:
                SetShowLoading(true);
                break;
        }
    }

    public void SetShowTimer(bool value)
    {
        timerText.gameObject.SetActive(value);
    }

    public void SetShowLoading(bool value)
    {
        loadingGO.SetActive(value);
        // The button cannot be pressed while loading is shown.
        button.interactable = !value;
    }

    public void SetActive(bool value)
    {
        scale.SetEnabled(value);
        shineGO.SetActive(value);
    }

    void OnEnable()
    {
        TimeManager.onEverySecondUpdate += OnTimerUpdate;
    }

    void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= OnTimerUpdate;
    }

    void OnTimerUpdate()
    {
        if (DataCenter.Instance.EventManager.CheckIsMember())
        {
            TimeSpan timeSpan = DataCenter.Instance.EventManager.CurrentEvent.EndTime.Subtract(DateTime.UtcNow);
            // Time left until the current event's EndTime, formatted from total seconds.
            timerText.text = timeSpan.TotalSeconds.ToTimeFormat();
        }
    }
}
