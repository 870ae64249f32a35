/*
 * Shows the hero store: the hero's name, level and damage, the crystal and event point balances,
 * and a preview hero dressed in the current head, body and weapon skins. OnEnable and OnDisable
 * subscribe to the controller's crystal and event point events, so balances and the preview redraw
 * while the window is active. Show wires each skin tab's select and buy callbacks by assignment,
 * so repeated showings replace the callbacks rather than stack them.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreWindow : Window 
{
	public System.Action onClickCloseButton;

	[SerializeField]
	private UiTabs uiTabs;
	[SerializeField]
	private UiTabs skinsUiTabs;
	[SerializeField]
	private Hero hero;
	[SerializeField]
	private Text nameText;
	[SerializeField]
	private Text levelText;
	[SerializeField]
	private Text damageText;
	[SerializeField]
	private Text eventPointText;
	[SerializeField]
	private Text crystalsText;

	private void OnEnable()
	{
		GameController.onCrystalsChanged += OnCrystalsChanged;
		GameController.onEventPointChanged += OnEventPointChanged;
	}

	private void OnDisable()
	{
		GameController.onCrystalsChanged -= OnCrystalsChanged;
		GameController.onEventPointChanged -= OnEventPointChanged;
	}

	private void OnCrystalsChanged(long value)
	{
		UpdateContent ();
	}

	private void OnEventPointChanged(int value)
	{
		UpdateContent ();
	}

	public override void Show (bool animation = true)
	{
		base.Show (animation);

		nameText.text = Localization.Instance.Get ("hero_name");
		levelText.text = string.Format (Localization.Instance.Get ("hero_level"), DataCenter.Instance.HeroData.Level);
		damageText.text = string.Format (Localization.Instance.Get ("hero_damage"), DataCenter.Instance.HeroData.Damage.ToDecimalDisplay());

		// Bind events
		foreach (UiSkinsTabContent item in skinsUiTabs.TabContents) 
		{
			item.onClickSelectButton = OnClickSkinSelectButton;
			item.onClickButton = OnClickSkinButton;
		}

		uiTabs.Init ();
		uiTabs.ActiveTabContent.UpdateContent ();
		UpdateContent ();
	}

	public override void Hide (bool animation = true)
	{
		base.Hide (animation);
		onClickCloseButton = null;
	}

	private void UpdateContent()
	{
		crystalsText.text = DataCenter.Instance.Crystals.ToDecimalDisplay();
		eventPointText.text = DataCenter.Instance.EventPoint.ToDecimalDisplay ();

		// Reapplies the dressed skins, which also undoes any preview left by
		// OnClickSkinSelectButton.
		hero.ApplySkin (DataCenter.Instance.HeroData.HeadSkinId);
		hero.ApplySkin (DataCenter.Instance.HeroData.BodySkinId);
		hero.ApplySkin (DataCenter.Instance.HeroData.WeaponSkinId);
	}

	public override void OnClickCloseButton ()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");

		if (onClickCloseButton != null) {
			onClickCloseButton.Invoke ();
		}
	}

	/// <summary>
	/// Previews a skin on the hero without dressing it, then plays the attack animation for weapons
	/// and the skill animation for other skins.
	/// </summary>
	private void OnClickSkinSelectButton(int id)
	{
		// Change character skin
		Skin skin = DataCenter.Instance.SkinManager.Skins [id];
		hero.ApplySkin (skin);
		if (skin.skinType == E_SkinType.Weapon) 
		{
			hero.PlayAttack ();
		} 
		else 
		{
			hero.PlaySkill ();
		}
	}

	/// <summary>
	/// An open skin is dressed at once. A closed one is dressed only if BuySkin returns true, and
	/// both cases refresh the active skin tab and the balances. The animation plays whether or not
	/// the purchase succeeded.
	/// </summary>
	private void OnClickSkinButton(int id)
	{
		Skin skin = DataCenter.Instance.SkinManager.Skins [id];
		if (skin.IsOpen) 
		{
			GameController.Instance.DressSkin (skin);
			skinsUiTabs.ActiveTabContent.UpdateContent ();
			UpdateContent ();
		} 
		else
		{
			if (GameController.Instance.BuySkin (skin.id))
			{
				GameController.Instance.DressSkin (skin);
				skinsUiTabs.ActiveTabContent.UpdateContent ();
				UpdateContent ();
			}
		}

		if (skin.skinType == E_SkinType.Weapon) 
		{
			hero.PlayAttack ();
		} 
		else 
		{
			hero.PlaySkill ();
		}
	}
}
