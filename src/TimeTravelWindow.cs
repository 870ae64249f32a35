/*
 * Shows a confirmation panel in two modes: the time travel offer with its conditions and a bonus
 * breakdown, or a join-event prompt built on top of it. Show fills every label and enables OK only
 * when time travel is unlocked. OK and close are forwarded to callbacks that Hide clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeTravelWindow : Window
{
	public System.Action onClickCloseButton;
	public System.Action onClickOkButton;

	[SerializeField]
	private Text nameText;
	[SerializeField]
	private Text descriptionText;
	[SerializeField]
	private Text conditionText;
	[SerializeField]
	private Text bonusText;
	[SerializeField]
	private Text bonusNameText;
	[SerializeField]
	private Text bonusValueText;
	[SerializeField]
	private Button okButton;
	[SerializeField]
	private Text okButtonText;

	public void ShowJoinEvent(bool animation = true)
	{
		// Show must run first because it fills all labels and sets OK. The lines below then
		// replace the name, description, condition and OK text and force OK on, leaving the bonus
		// breakdown from Show in place.
		Show (animation);

		nameText.text = Localization.Instance.Get("join_event_name");
		descriptionText.text = Localization.Instance.Get("join_event_desc");
		conditionText.text = Localization.Instance.Get ("join_event_condition");
		okButtonText.text = Localization.Instance.Get ("join_event_confirm");
		okButton.interactable = true;
	}

	public override void Show (bool animation = true)
	{
		base.Show (animation);

		nameText.text = Localization.Instance.Get("time_travel_name");
		descriptionText.text = Localization.Instance.Get("time_travel_desc");
		conditionText.text = string.Format (Localization.Instance.Get ("time_travel_condition"), GameConfig.Instance.timeTravelRequirementLevel);
		okButtonText.text = Localization.Instance.Get ("time_travel_confirm");
		bonusText.text = Localization.Instance.Get ("time_travel_bonus");

		bonusNameText.text = string.Format("{0}\n{1}\n{2}\n{3}\n\n{4}",
			Localization.Instance.Get("time_travel_supports"),
			Localization.Instance.Get("time_travel_stage"),
			Localization.Instance.Get("time_travel_team"),
			string.Format(Localization.Instance.Get("time_travel_potion"), DataCenter.Instance.TimeTravelPotion),
			Localization.Instance.Get("time_travel_total"));

		// GetTimeTravelBonus returns the total and fills the supporter, stage, team and potion
		// parts through out parameters. Both columns use the same layout, with a blank line before
		// the total, so names and values line up.
		long supporterBonus, stageBonus, teamBonus, potionBonus;
		var totalBonus = DataCenter.Instance.GetTimeTravelBonus (out supporterBonus, out stageBonus, out teamBonus, out potionBonus, true);

		bonusValueText.text = string.Format("{0}\n{1}\n{2}\n{3}\n\n{4}",
			supporterBonus, stageBonus, teamBonus, potionBonus, totalBonus);
		
		if (DataCenter.Instance.CheckIsTimeTravelUnlocked ()) 
		{
			okButton.interactable = true;
		} 
		else 
		{
			okButton.interactable = false;
		}
	}

	public override void Hide (bool animation = true)
	{
		base.Hide (animation);

		onClickCloseButton = null;
		onClickOkButton = null;
	}

	public override void OnClickCloseButton ()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");

		if (onClickCloseButton != null) {
			onClickCloseButton.Invoke ();
		}
	}

	public void OnClickOkButton()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");

		if (onClickOkButton != null) {
			onClickOkButton.Invoke ();
		}
	}
}
