/*
 * Drives the settings panel. Toggle buttons flip flags in GameSettings and redraw. Other buttons
 * hide the panel and hand off to the game controller, the interface controller or a confirmation
 * dialog, and link buttons open external pages. Show fills the localized labels through
 * UpdateTexts, and the toggle and login-dependent state through UpdateContent. Toggles call only
 * UpdateContent, while the power mode toggle calls UpdateTexts because its state is shown in a
 * label. Hide clears onClickCloseButton, so the caller sets it again before each showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsWindow : Window
{
	public System.Action onClickCloseButton;

	[SerializeField]
	private Text messageText;

	[SerializeField]
	private UiTabButton musicTabButton;
	[SerializeField]
	private UiTabButton soundTabButton;
	[SerializeField]
	private UiTabButton voiceTabButton;
	[SerializeField]
	private UiTabButton notificationTabButton;
	[SerializeField]
	private Button languageButton;
	[SerializeField]
	private Text languageButtonText;
	[SerializeField]
	private Button socialLoginButton;
	[SerializeField]
	private Text socialLoginButtonText;
	[SerializeField]
	private Button inviteFriendsButton;
	[SerializeField]
	private Text inviteFriendsButtonText;
	[SerializeField]
	private Button loadProgressButton;
	[SerializeField]
	private Text loadProgressButtonText;
	[SerializeField]
	private Button saveProgressButton;
	[SerializeField]
	private Text saveProgressButtonText;
	[SerializeField]
	private Button privacyPolicyButton;
	[SerializeField]
	private Text privacyPolicyButtonText;
	[SerializeField]
	private Text versionText;

	[SerializeField]
	private Button powerModeButton;
	[SerializeField]
	private Text powerModeText;

	public override void Show (bool animation = true)
	{
		base.Show (animation);

		UpdateTexts ();
		UpdateContent ();
	}

	private void UpdateTexts ()
	{
		messageText.text = Localization.Instance.Get("settings_msg");
		languageButtonText.text = Localization.Instance.Get("settings_languge");
		inviteFriendsButtonText.text = Localization.Instance.Get("settings_invite_friends");
		loadProgressButtonText.text = Localization.Instance.Get("settings_load_progress");
		saveProgressButtonText.text = Localization.Instance.Get("settings_save_progress");
		privacyPolicyButtonText.text = Localization.Instance.Get("settings_privacy_policy");
		// The version label template takes the application version as its first argument and
		// User.Id as its second.
		versionText.text = string.Format(Localization.Instance.Get("settings_version"), Application.version, User.Id);
		// The power mode label nests a localized on or off word inside the settings_powerMode
		// template.
		powerModeText.text=string.Format(Localization.Instance.Get("settings_powerMode"), GameSettings.PowerMode ? Localization.Instance.Get("settings_powerMode_on") : Localization.Instance.Get("settings_powerMode_off"));
	}

	private void UpdateContent ()
	{
		musicTabButton.SetActive (GameSettings.Music);
		soundTabButton.SetActive (GameSettings.Sound);
		voiceTabButton.SetActive (GameSettings.Voice);
		notificationTabButton.SetActive (GameSettings.Notification);

		// A non-empty social token counts as logged in: the button offers logout, and inviting
		// friends and saving progress are enabled. Otherwise both are disabled and the button
		// offers login.
		if (!string.IsNullOrEmpty (User.SocialToken)) 
		{
			socialLoginButtonText.text = Localization.Instance.Get ("settings_social_logout");
			inviteFriendsButton.interactable = true;
			saveProgressButton.interactable = true;
		} 
		else 
		{
			socialLoginButtonText.text = Localization.Instance.Get ("settings_social_login");
			inviteFriendsButton.interactable = false;
			saveProgressButton.interactable = false;
		}
	}

	public override void Hide (bool animation = true)
	{
		base.Hide (animation);

		onClickCloseButton = null;
	}

	/// <summary>
	/// Plays the click and leaves closing to onClickCloseButton; with no callback set, the button
	/// only plays the sound.
	/// </summary>
	public override void OnClickCloseButton ()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");

		if (onClickCloseButton != null) {
			onClickCloseButton.Invoke ();
		}
	}

	public void OnClickMusicButton ()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");
		GameSettings.Music = !GameSettings.Music;
		// Every toggle flips its GameSettings flag and redraws the tab states through
		// UpdateContent.
		UpdateContent ();
	}

	public void OnClickSoundButton ()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");
		GameSettings.Sound = !GameSettings.Sound;
		UpdateContent ();
	}

	public void OnClickVoiceButton ()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");
		GameSettings.Voice = !GameSettings.Voice;
		UpdateContent ();
	}

	public void OnClickNotificationButton ()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");
		GameSettings.Notification = !GameSettings.Notification;
		UpdateContent ();
	}

	public void OnClickLanguageButton ()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");

		var languages = Localization.Instance.Languages;

		// Steps to the language after the current one in Languages, wrapping from the last back to
		// the first. With [A, B, C] and current C, the next is A. If the current language is not
		// in the list, the default language is used.
		SystemLanguage nextLanguage = Localization.Instance.DefaultLanguage;

		for (int i = 0; i < languages.Length; i++) {
			if (languages [i] == Localization.Instance.Language) {
				if (i < languages.Length - 1) {
					nextLanguage = languages [i + 1];
				} else {
					nextLanguage = languages [0];
				}
			}
		}

		GameController.Instance.ChangeLanguege (nextLanguage);
	}

	public void OnClickSocialLoginButton ()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");

		// Both branches hide this window first, then either start the login or open the logout
		// window.
		if (string.IsNullOrEmpty (User.SocialToken)) 
		{
			Hide (true);
			GameController.Instance.LoginVk ();
		} 
		else 
		{
			Hide (true);
			InterfaceController.Instance.ShowLogoutUserWindow ();
		}
	}

	public void OnClickInviteFriendsButton()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");
		Hide (true);
		InterfaceController.Instance.ShowInviteFriendsWindow ();
	}

	public void OnClickLoadProgressButton()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");
		Hide (true);

		// Asks for confirmation before loading: OK hides the dialog and then loads progress, while
		// Cancel only hides it.
		var messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
		messageWindow.onClickOkButton = () => 
		{
			messageWindow.Hide (true);
			GameController.Instance.LoadProgress();
		};
		messageWindow.onClickCancelButton = () => 
		{
			messageWindow.Hide (true);
		};
		messageWindow.Show (Localization.Instance.Get("msg_load_progress"), true);
	}

	public void OnClickSaveProgressButton()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");
		Hide (true);
		GameController.Instance.SaveProgress();
	}

	public void OnClickPrivacyPolicyButton ()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");
		// Each external link button clears the pause-ads flag on the ads controller before opening
		// its link through Application.OpenURL.
		AdsController.Instance.IsAvailablePauseAds = false;
		Application.OpenURL ("https://studio.example/en/privacy_policy_gameteam");
	}

	public void OnClickYoutubeButton ()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");
		AdsController.Instance.IsAvailablePauseAds = false;
		Application.OpenURL ("https://www.youtube.com/user/examplechannel");
	}

	public void OnClickMoreGamesButton()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");
		AdsController.Instance.IsAvailablePauseAds = false;
		Application.OpenURL ("http://studio.example");
	}

	public void OnClickSocialGroupButton()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");
		AdsController.Instance.IsAvailablePauseAds = false;
		Application.OpenURL ("vk://vk.com/gameteam");
	}

	public void OnClickSocialGamesButton()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");
		AdsController.Instance.IsAvailablePauseAds = false;
		Application.OpenURL ("vk://vk.com/apps");
	}

	public void OnClickEfficientButton()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");
		GameSettings.PowerMode = !GameSettings.PowerMode;
		// Power mode caps the frame rate at 30, otherwise 60. The label is refreshed through
		// UpdateTexts because UpdateContent does not touch it.
		Application.targetFrameRate = GameSettings.PowerMode ? 30 : 60;
		UpdateTexts ();
	}

}
