/*
 * Shows the recovery offer for a wounded supporter: its icon and evolve border, the penalties
 * applied while it is down, a crystal price and a countdown. Show(int) looks up the supporter's
 * data and subscribes to its timer events, and Hide unsubscribes and clears both callbacks. Each
 * Show(int) therefore needs a matching Hide, and Hide relies on the supporterData set by
 * Show(int). When the timer completes, the window hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class SupporterRecoverWindow : Window
{
	public System.Action onClickCloseButton;
	public System.Action onClickOkButton;

	[SerializeField]
	private Image iconImage;
	[SerializeField]
	private Image borderImage;
	[SerializeField]
	private Text titleText;
	[SerializeField]
	private Text descriptionText;
	[SerializeField]
	private Text propertiesNameText;
	[SerializeField]
	private Text propertiesValueText;
	[SerializeField]
	private Text recoverTimeText;
	[SerializeField]
	private Text priceText;
	[SerializeField]
	private Button okButton;
	[SerializeField]
	private Text okButtonText;

	private SupporterData supporterData;
	private Supporter supporter;

	public void Show(int supporterId, bool animation = true)
	{
		base.Show (animation);

		supporterData = DataCenter.Instance.SupporterManager.SupporterData [supporterId];
		supporter = ObjectManager.Instance.Supporters [supporterId];

		iconImage.sprite = Resources.Load<Sprite> ("SupporterIcons/SupporterIcon_" + supporterData.id);

		// Picks the first border whose evolveLevel entry is at least EvolveCount. With evolveLevel
		// {0, 2, 5} and EvolveCount 1 it loads Border_1; past the last entry, the sprite is left
		// as it was.
		for (int i = 0; i < GameConfig.Instance.evolveLevel.Length; i++) 
		{
			if (supporterData.EvolveCount <= GameConfig.Instance.evolveLevel [i]) 
			{
				borderImage.sprite = Resources.Load<Sprite> ("Borders/Border_" + i);
				break;
			}
		}

		titleText.text = string.Format (Localization.Instance.Get ("supporter_wounded"), Localization.Instance.Get ("supporter_name_" + supporterData.id));
		descriptionText.text = Localization.Instance.Get ("supporter_die_desc");

		propertiesNameText.text = string.Format ("{0}\n{1}\n{2}\n{3}",
			Localization.Instance.Get ("damage"),
			Localization.Instance.Get ("touching_damage"),
			Localization.Instance.Get ("get_gold"),
			Localization.Instance.Get ("critical_damage"));

		// Modifiers are fractions turned into whole percentages by truncation, so a gold modifier
		// of 0.257 shows as -25%.
		propertiesValueText.text = string.Format ("-{0}\n-{1}\n-{2}%\n-{3}%",
			supporterData.Damage.ToDecimalDisplay(),
			DataCenter.Instance.SupporterDeadData.HeroDamage.ToDecimalDisplay(),
			(int)(DataCenter.Instance.SupporterDeadData.GoldModifier * 100f),
			(int)(DataCenter.Instance.SupporterDeadData.CriticalDamageModifier * 100f));

		// The price is computed once per showing from the death time and the recover discount, and
		// OK is enabled only when crystals cover it.
		var recoverPrice = GameConfig.Instance.GetRecoverPrice (supporterData.DeadTime, GameConfig.Instance.recoverDiscount);

		priceText.text = recoverPrice.ToDecimalDisplay();
		okButton.interactable = DataCenter.Instance.Crystals >= recoverPrice;
		okButtonText.text = Localization.Instance.Get ("supporter_recover_now");

		supporterData.onDeadComplete += OnDeadTimerComplete;
		supporterData.onDeadTimerUpdate += OnDeadTimerUpdate;
	}

	public override void Hide (bool animation = true)
	{
		base.Hide (animation);

		supporterData.onDeadComplete -= OnDeadTimerComplete;
		supporterData.onDeadTimerUpdate -= OnDeadTimerUpdate;

		onClickOkButton = null;
		onClickCloseButton = null;
	}

	private void OnDeadTimerComplete()
	{
		Hide (true);
	}

	private void OnDeadTimerUpdate(float duration)
	{
		recoverTimeText.text = string.Format(Localization.Instance.Get("supporter_recovery_time"), duration.ToTimeFormat());
	}

	public void OnClickOkButton()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");

		if (onClickOkButton != null) {
			onClickOkButton.Invoke ();
		}
	}

	public override void OnClickCloseButton ()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");

		if (onClickCloseButton != null) {
			onClickCloseButton.Invoke ();
		}
	}
}
