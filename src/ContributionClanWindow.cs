/*
 * Lets the player pick a share of their crystals with a slider and hands that amount to the
 * opener's contribute handler. The crystal total is read once on Show, so the amount is a fraction
 * of that snapshot.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ContributionClanWindow : Window
{
    public Action<long> onClickContributeButton;
    public Action onClickCloseButton;

    [SerializeField]
    Text crystalsText;
    [SerializeField]
    Slider slider;
    [SerializeField]
    Text crystalsPriceText;
    [SerializeField]
    Button contributeButton;
    [SerializeField]
    Button minusButton;
    [SerializeField]
    Button plusButton;

    long maxCrystals;
    long currCrystals;

    float sliderStep = 0.1f;

    /// <summary>
    /// The slider position is not reset here, so it keeps its value from the last time the window
    /// was open.
    /// </summary>
    public override void Show(bool animation = true)
    {
        base.Show(animation);

        maxCrystals = DataCenter.Instance.Crystals;
        crystalsText.text = maxCrystals.ToDecimalDisplay();
        UpdateData();
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickContributeButton = null;
        onClickCloseButton = null;
    }

    void UpdateData()
    {
        // The cast truncates: 1235 crystals at 0.5 gives 617.
        currCrystals = (long)(maxCrystals * slider.value);
        crystalsPriceText.text = currCrystals.ToDecimalDisplay();
        contributeButton.interactable = currCrystals > 0;
    }

    public void OnSliderValueChanged(float value)
    {
        UpdateData();
    }

    /// <summary>
    /// The step buttons only move the slider; the amount is refreshed through OnSliderValueChanged,
    /// not here.
    /// </summary>
    public void OnClickMinusButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");
        slider.value -= sliderStep;
    }

    public void OnClickPlusButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");
        slider.value += sliderStep;
    }

    public void OnClickContributeButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickContributeButton != null)
            onClickContributeButton(currCrystals);
    }

    public override void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickCloseButton != null)
            onClickCloseButton();
    }
}
