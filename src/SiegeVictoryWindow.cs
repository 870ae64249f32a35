/*
 * Announces a captured building by name and lists its effects as percentages, then forwards the OK
 * press to a callback the caller sets, which Hide clears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SiegeVictoryWindow : Window
{
	public Action onClickOkButton;

	[SerializeField]
	Text text;
	[SerializeField]
	Text effectsText;
	[SerializeField]
	Button okButton;

	public void Show(Building building, bool animation = true)
	{
		base.Show(animation);

		text.text = string.Format(Localization.Instance.Get("siege_victory_message"), Localization.Instance.Get("building_name_" + building.id));

		// Cleared first because effect lines are appended with +=.
		effectsText.text = null;

		foreach (var effect in building.buildingInfo.effects)
		{
			effectsText.text += string.Format(Localization.Instance.Get("building_effect_" + effect.type), Mathf.Abs(effect.value) * 100);
		}
	}

	public override void Hide(bool animation = true)
	{
		base.Hide(animation);

		onClickOkButton = null;
	}

	public void OnClickOkButton()
	{
		AudioManager.Instance.PlaySound("Sounds/Click");

		if (onClickOkButton != null)
			onClickOkButton();
	}
}
