/*
 * Fills the detail card of one supporter from its data. The card shows an icon tinted by whether
 * the supporter is alive, a border chosen by evolve count, its level, damage and gain point stats,
 * and a list of passive skills plus an evolve entry. Each passive slot is colored active or
 * disabled depending on whether that skill is open. The same arrays hold the evolve entry at the
 * fixed index 7. Hide only clears onClickCloseButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class SupporterWindow : Window
{
	public System.Action onClickCloseButton;

	[SerializeField]
	private Image iconImage;
	[SerializeField]
	private Image borderImage;
	[SerializeField]
	private Text nameText;
	[SerializeField]
	private Text levelText;
	[SerializeField]
	private Text damageText;
	[SerializeField]
	private Text descriptionText;
	[SerializeField]
	private Text gainPointText;
	[SerializeField]
	private Text gainPointDpsText;
	[SerializeField]
	private Image[] passiveSkillIcons;
	[SerializeField]
	private Text[] passiveSkillNameTexts;
	[SerializeField]
	private Text[] passiveSkillDescTexts;
	[SerializeField]
	private Text[] passiveSkillLevelTexts;

	private SupporterData supporterData;
	/// <summary>
	/// Row colors for passive skills; a disabled row uses the dark color for both its name and its
	/// description.
	/// </summary>
	private Color nameColor = new Color32 (253, 218, 144, 255);
	private Color descColor = new Color32 (255, 255, 255, 255);
	private Color disabledColor =  new Color32 (41, 10, 0, 255);

	public void Show(int supporterId, bool animation = true)
	{
		base.Show (animation);

		supporterData = DataCenter.Instance.SupporterManager.SupporterData [supporterId];

		// Set icon image
		iconImage.sprite = Resources.Load<Sprite> ("SupporterIcons/SupporterIcon_" + supporterData.id);
		iconImage.color = supporterData.IsAlive ?
			GameConfig.Instance.iconActiveColor : GameConfig.Instance.iconDisableColor;

		// Set border image
		for (int i = 0; i < GameConfig.Instance.evolveLevel.Length; i++) 
		{
			// Same border rule as the recovery window: the first evolveLevel entry not below
			// EvolveCount selects the sprite, so EvolveCount 3 with {0, 2, 5} picks Border_2.
			if (supporterData.EvolveCount <= GameConfig.Instance.evolveLevel [i]) 
			{
				borderImage.sprite = Resources.Load<Sprite> ("Borders/Border_" + i);
				break;
			}
		}

		// Set texts
		nameText.text = Localization.Instance.Get ("supporter_name_" + supporterData.id);
		levelText.text = string.Format (Localization.Instance.Get ("supporter_level"), supporterData.Level);
		damageText.text = string.Format (Localization.Instance.Get ("supporter_damage"), supporterData.Damage.ToDecimalDisplay());
		descriptionText.text = Localization.Instance.Get ("supporter_desc_" + supporterData.id);
		gainPointText.text = "+" + supporterData.GainPoint;
		// Gain point bonus as a percentage: a modifier of 0.01 with GainPoint 3 gives 0.01 × 3 ×
		// 100 = 3.
		gainPointDpsText.text = string.Format (Localization.Instance.Get ("gain_point_dps"), 
			(float)GameConfig.Instance.baseGainPointDamageModifier * supporterData.GainPoint * 100f);

		// Set passive skill texts
		for (int i = 0; i < GameConfig.Instance.passiveSkillCount; i++) 
		{
			if (supporterData.IsOpenPassiveSkill (i)) 
			{
				passiveSkillIcons [i].color = GameConfig.Instance.iconActiveColor;
				passiveSkillNameTexts [i].color = nameColor;
				passiveSkillDescTexts [i].color = descColor;
			} 
			else 
			{
				passiveSkillIcons [i].color = GameConfig.Instance.iconDisableColor;
				passiveSkillNameTexts [i].color = disabledColor;
				passiveSkillDescTexts [i].color = disabledColor;
			}

			passiveSkillIcons [i].sprite = Resources.Load<Sprite> ("PassiveSkillIcons/PassiveSkillIcon_" + supporterData.passiveSkillIds [i]);
			// The level shown is the unlock level of that slot from passiveUnlockLevel, not the
			// supporter's current level.
			passiveSkillLevelTexts [i].text = string.Format(Localization.Instance.Get("supporter_level"), GameConfig.Instance.passiveUnlockLevel [i]);
			passiveSkillNameTexts [i].text = Localization.Instance.Get ("passive_skill_name_" + supporterData.passiveSkillIds [i]);
			passiveSkillDescTexts [i].text = string.Format (Localization.Instance.Get ("passive_skill_desc_" + supporterData.passiveSkillIds [i]), (float)supporterData.passiveSkillValues [i] * 100f);
		}

		// Set evolve texts
		if (supporterData.EvolveCount > 0)
		{
			passiveSkillIcons [7].color = GameConfig.Instance.iconActiveColor;
			passiveSkillNameTexts [7].color = nameColor;
			passiveSkillDescTexts [7].color = descColor;
		} 
		else 
		{
			passiveSkillIcons [7].color = GameConfig.Instance.iconDisableColor;
			passiveSkillNameTexts [7].color = disabledColor;
			passiveSkillDescTexts [7].color = disabledColor;
		}

		passiveSkillIcons [7].sprite = Resources.Load<Sprite> ("PassiveSkillIcons/PassiveSkillIconEvolve");
		// The evolve entry shows the level needed for the next evolve,
		// supporterEvolveRequiredLevel times (EvolveCount + 1). With a requirement of 50 and one
		// evolve done, it reads level 100. The arrays need at least eight entries for index 7.
		passiveSkillLevelTexts [7].text = string.Format(Localization.Instance.Get("supporter_level"), (int)GameConfig.Instance.supporterEvolveRequiredLevel * (supporterData.EvolveCount+1));
		passiveSkillNameTexts [7].text = Localization.Instance.Get ("passive_skill_name_evolve");
		passiveSkillDescTexts [7].text = string.Format (Localization.Instance.Get ("passive_skill_desc_evolve"), supporterData.MaxLevel);
	}

	public override void Hide (bool animation = true)
	{
		base.Hide (animation);

		onClickCloseButton = null;
	}

	public override void OnClickCloseButton ()
	{
		AudioManager.Instance.PlaySound ("Sounds/Click");

		if (onClickCloseButton != null) {
			onClickCloseButton.Invoke ();
		}
	}
}
