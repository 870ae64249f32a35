/*
 * Shows a rating prompt with a row of star images. A star click lights that many stars and enables
 * OK, and OK passes the chosen count to onClickOkButton. Show resets the prompt to zero stars with
 * OK disabled. Hide clears both callbacks, so a caller must assign them again for each showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateAppWindow : Window
{
	public System.Action onClickCloseButton;
	public System.Action<int> onClickOkButton;

	[SerializeField]
	private Text messageText;
	[SerializeField]
	private Image[] starImages;
	[SerializeField]
	private Sprite onStarSprite;
	[SerializeField]
	private Sprite offStarSprite;
	[SerializeField]
	private Button okButton;
	[SerializeField]
	private Text okButtonText;

	private int stars;

	public override void Show (bool animation = true)
	{
		base.Show (animation);

		messageText.text = Localization.Instance.Get("msg_rate_app");
		okButtonText.text = Localization.Instance.Get("ok");

		okButton.interactable = false;
		SetStars (0);
	}

	public override void Hide (bool animation = true)
	{
		base.Hide (animation);

		onClickCloseButton = null;
		onClickOkButton = null;
	}

	/// <summary>
	/// Sets every image to off, then turns on the first value images, so 3 of 5 lights indices 0 to
	/// 2. The value must not exceed starImages.Length.
	/// </summary>
	private void SetStars (int value)
	{
		stars = value;

		// Turn off all images.
		for (int i = 0; i < starImages.Length; i++) {
			starImages [i].sprite = offStarSprite;
		}

		// Turn on images to reach the current count.
		for (int i = 0; i < stars; i++) {
			starImages [i].sprite = onStarSprite;
		}
	}

	public void OnClickStarButton (int stars)
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");
		SetStars (stars);
		okButton.interactable = true;
	}

	public override void OnClickCloseButton ()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");

		if (onClickCloseButton != null) {
			onClickCloseButton.Invoke ();
		}
	}

	public void OnClickOkButton ()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");

		if (onClickOkButton != null) {
			onClickOkButton.Invoke (stars);
		}
	}
}
