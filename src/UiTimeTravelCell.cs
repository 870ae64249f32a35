/*
 * Fixed scroll cell for time travel. Init sets the localized name and description, and a button
 * click plays the click sound and opens the time travel window.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiTimeTravelCell : UiScrollCell
{
	[SerializeField]
	Text nameText;

	[SerializeField]
	Text descriptionText;

	public void Init()
	{
		nameText.text = Localization.Instance.Get("time_travel_name");
		descriptionText.text = Localization.Instance.Get("time_travel_desc");
	}

	public override void UpdateCell()
	{
		base.UpdateCell();
	}

	public void OnClickButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
		InterfaceController.Instance.ShowTimeTravelWindow();
	}
}
