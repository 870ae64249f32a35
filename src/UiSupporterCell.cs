/*
 * Row for one supporter, showing its icon, level, damage, passive skill icons and a two-part
 * action button. Init binds the cell to a SupporterData, preloads on and off passive-skill
 * sprites, and hooks the dead-timer event. UpdateCell picks one mode (unlock skill, evolve,
 * upgrade or recover) and stores it in currentButtonType, which the first button's click handler
 * switches on. The second button offers bulk upgrades of 100 levels, or of whatever 10 to 99
 * levels the gold allows. Unavailable supporters appear only if their id is at most one above the
 * highest supporter id.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiSupporterCell : UiScrollCell
{
	enum E_ButtonType
	{
		Upgrade, Skill, Evolve, Recover
	}

	[SerializeField]
	Image iconImage;

	[SerializeField]
	Image borderImage;

	[SerializeField]
	Text nameText;

	[SerializeField]
	Text levelText;

	[SerializeField]
	Text damageText;

	[SerializeField]
	Text goldPriceText;

	[SerializeField]
	Text crystalsPriceText;

	[SerializeField]
	GameObject passiveSkillsGO;

	[SerializeField]
	Image[] passiveSkillImages;

	[SerializeField]
	Text timeToRecoverText;

	[SerializeField]
	UiMultiButton uiMultiButton;

	[SerializeField]
	GameObject noticeIcon;

	SupporterData supporterData;
	/// <summary>
	/// Levels left before the level cap; UpgradeSupporter clamps to it, and it is refreshed on every
	/// UpdateCell.
	/// </summary>
	int upgradableLevelToMax;

	/// <summary>
	/// Mode chosen by the latest UpdateCell. A click acts on this value, so UpdateCell must run
	/// before the button is used.
	/// </summary>
	E_ButtonType currentButtonType;

	/// <summary>
	/// Indexed by passive-skill slot, each array holding GameConfig.passiveSkillCount entries. The
	/// off variant loads the icon path with the _0 suffix.
	/// </summary>
	Sprite[] onPassiveSkillSprites;
	Sprite[] offPassiveSkillSprites;

	public void Init(SupporterData data)
	{
		supporterData = data;

		Supporter supporter = SingletonMonoBehaviour<ObjectManager>.Instance.Supporters[supporterData.id];

		iconImage.sprite = Resources.Load<Sprite>(string.Format("SupporterIcons/SupporterIcon_{0}", supporterData.id));
		nameText.text = Localization.Instance.Get(string.Format ("supporter_name_{0}", supporterData.id));

		// Unsubscribed in OnDestroy, so the data object stops calling back into a destroyed cell.
		supporterData.onDeadTimerUpdate += OnDeadTimerUpdate;

		onPassiveSkillSprites = new Sprite[SingletonScriptableObject<GameConfig>.Instance.passiveSkillCount];
		offPassiveSkillSprites = new Sprite[SingletonScriptableObject<GameConfig>.Instance.passiveSkillCount];

		for (int i = 0; i < SingletonScriptableObject<GameConfig>.Instance.passiveSkillCount; i++)
		{
			onPassiveSkillSprites[i] = Resources.Load<Sprite>(string.Format("PassiveSkillMiniIcons/PassiveSkillMiniIcon_{0}", supporterData.passiveSkillIds[i]));
			offPassiveSkillSprites[i] = Resources.Load<Sprite>(string.Format("PassiveSkillMiniIcons/PassiveSkillMiniIcon_{0}_0", supporterData.passiveSkillIds[i]));
		}

		UpdatePassiveSkill();
		UpdateBorder();

		timeToRecoverText.gameObject.SetActive(false);

		uiMultiButton.onClickFirstButton = OnClickUpgradeButton;
		// The callbacks are assigned before uiMultiButton.Init runs.
		uiMultiButton.onClickSecondButton = OnClickUpgradeXButton;

		uiMultiButton.Init();
	}

	public override void UpdateCell()
	{
		base.UpdateCell();
		gameObject.SetActive(true);
		// For example, MaxLevel 50 and Level 47 give 3, so a +100 request is clamped to 3 levels
		// by UpgradeSupporter.
		upgradableLevelToMax = supporterData.MaxLevel - supporterData.Level;

		if (supporterData.IsAvaliable)
		{
            noticeIcon.SetActive(false);
            passiveSkillsGO.SetActive(true);
            timeToRecoverText.gameObject.SetActive(false);

			levelText.text = string.Format(Localization.Instance.Get("supporter_level"), supporterData.Level);
			damageText.text = string.Format(Localization.Instance.Get("supporter_damage"), supporterData.Damage.ToDecimalDisplay());

			if (supporterData.IsAlive)
			{
				iconImage.color = SingletonScriptableObject<GameConfig>.Instance.iconActiveColor;
				crystalsPriceText.gameObject.SetActive(false);
				goldPriceText.gameObject.SetActive(true);

				int passiveSkillUnlockedCount = SingletonScriptableObject<GameConfig>.Instance.GetPassiveSkillUnlockedCount(supporterData.Level);
				int open = supporterData.OpenPassiveSkillCount;

				// Unlocking a skill takes priority over evolving and upgrading whenever the
				// current level has unlocked more skill slots than are open.
				if (open < passiveSkillUnlockedCount)
				{
					double skillPrice = supporterData.GetPassiveSkillPrice();
					goldPriceText.text = skillPrice.ToDecimalDisplay();
					currentButtonType = E_ButtonType.Skill;

					uiMultiButton.SetInteractable(0, SingletonResources<DataCenter>.Instance.Gold >= skillPrice);
					uiMultiButton.SetText(0, Localization.Instance.Get("supporter_unlock_skill"));
					uiMultiButton.SetAllowMultipleButton(false);
				}
				else if (upgradableLevelToMax <= 0)
				{
					// At or past the level cap, the action becomes evolve, priced by EvolvePrice.
					double evolvePrice = supporterData.EvolvePrice;
					goldPriceText.text = evolvePrice.ToDecimalDisplay();
					currentButtonType = E_ButtonType.Evolve;

					uiMultiButton.SetInteractable(0, SingletonResources<DataCenter>.Instance.Gold >= evolvePrice);
					uiMultiButton.SetText(0, Localization.Instance.Get("supporter_evolve"));
					uiMultiButton.SetAllowMultipleButton(false);
				}
				else
				{
					// Upgrade
					double price = supporterData.BaseUpgradePrice;
					goldPriceText.text = price.ToDecimalDisplay();
					currentButtonType = E_ButtonType.Upgrade;

					// Number of levels the current gold can buy; it decides what the second button
					// offers.
					int amountX = supporterData.GetUpgradableLevel(SingletonResources<DataCenter>.Instance.Gold);

					// With 100 or more affordable levels the offer is capped at +100. From 10 to
					// 99 the exact count is offered, so 37 shows +37 with the price of 37 levels.
					// Below 10, the second button is disabled.
					if (amountX >= 100)
					{
						uiMultiButton.SetInteractable(1, true);
						uiMultiButton.SetText(1, string.Format("+{0}\n{1}", 100, supporterData.GetPrice(100).ToDecimalDisplay()));
					}
					else if (amountX >= 10)
					{
						uiMultiButton.SetInteractable(1, true);
						uiMultiButton.SetText(1, string.Format("+{0}\n{1}", amountX, supporterData.GetPrice(amountX).ToDecimalDisplay()));
					}
					else
					{
						uiMultiButton.SetInteractable(1, false);
					}

					// Button 0 always upgrades one level, and is enabled when gold covers
					// BaseUpgradePrice.
					uiMultiButton.SetInteractable(0, SingletonResources<DataCenter>.Instance.Gold >= price);
					uiMultiButton.SetText(0, string.Format(Localization.Instance.Get("supporter_upgrade"), supporterData.DamageIncrease.ToDecimalDisplay()));
					uiMultiButton.SetAllowMultipleButton(true);
				}
			}
			else
			{
				// Supporter is dead
				passiveSkillsGO.SetActive(false);
				timeToRecoverText.gameObject.SetActive(true);

				iconImage.color = SingletonScriptableObject<GameConfig>.Instance.iconDisableColor;
				// Recovery is paid in crystals, so the gold label is swapped for the crystal
				// label.
				long recoverPrice = SingletonScriptableObject<GameConfig>.Instance.GetRecoverPrice(supporterData.DeadTime, 0f);
				goldPriceText.gameObject.SetActive(false);
				crystalsPriceText.gameObject.SetActive(true);
				crystalsPriceText.text = recoverPrice.ToDecimalDisplay();
				currentButtonType = E_ButtonType.Recover;

				uiMultiButton.SetInteractable(0, SingletonResources<DataCenter>.Instance.Crystals >= recoverPrice);
				uiMultiButton.SetText(0, Localization.Instance.Get("supporter_recover"));
				uiMultiButton.SetAllowMultipleButton(false);
			}
		}
		else
		{
			// If the highest supporter id is 4, ids up to 5 are shown as unlockable and ids from 6
			// on are hidden.
			if (supporterData.id <= SingletonResources<DataCenter>.Instance.SupporterManager.HighestSupporterId + 1)
			{
				// Locked supporter
				crystalsPriceText.gameObject.SetActive(false);
				goldPriceText.gameObject.SetActive(true);

				iconImage.color = SingletonScriptableObject<GameConfig>.Instance.iconDisableColor;

				// Upgrade
				double price = supporterData.BaseUpgradePrice;
				// Null clears the level and damage labels while the supporter is still locked.
				levelText.text = null;
				damageText.text = null;
				goldPriceText.text = price.ToDecimalDisplay();
				currentButtonType = E_ButtonType.Upgrade;

				bool interactable = SingletonResources<DataCenter>.Instance.Gold >= price;
				uiMultiButton.SetInteractable(0, interactable);
				uiMultiButton.SetText(0, Localization.Instance.Get("supporter_unlock"));
				uiMultiButton.SetAllowMultipleButton(false);

				// The notice icon marks that the unlock is affordable right now.
				if (interactable)
				{
					noticeIcon.SetActive(true);
				}
				else
				{
					noticeIcon.SetActive(false);
				}
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}

	void UpdatePassiveSkill()
	{
		// The first openSkiil slots get the on sprite and the rest get the off sprite; for
		// example, 2 open of 4 gives on, on, off, off.
		int openSkiil = supporterData.OpenPassiveSkillCount;

		for (int i = 0; i < SingletonScriptableObject<GameConfig>.Instance.passiveSkillCount; i++)
		{
			if (i < openSkiil)
			{
				passiveSkillImages[i].sprite = onPassiveSkillSprites[i];
			}
			else
			{
				passiveSkillImages[i].sprite = offPassiveSkillSprites[i];
			}
		}
	}

	void UpdateBorder()
	{
		// Scans the evolve thresholds from the highest down and takes the first one reached.
		// Thresholds {0, 3, 6} with EvolveCount 4 select Border_1. If no threshold is reached, the
		// border sprite is left unchanged.
		for (int i = SingletonScriptableObject<GameConfig>.Instance.evolveLevel.Length - 1; i >= 0; i--)
		{
			if (supporterData.EvolveCount >= SingletonScriptableObject<GameConfig>.Instance.evolveLevel[i])
			{
				borderImage.sprite = Resources.Load<Sprite>(string.Format("Borders/Border_{0}", i));
				break;
			}
		}
	}

	void UpgradeSupporter(int amount)
	{
		// Clamped to the levels left before the cap, so a bulk request never passes MaxLevel.
		GameController.Instance.UpgradeSupporterLevel(supporterData.id, Mathf.Min(upgradableLevelToMax, amount));
	}

	void OnClickUpgradeButton()
	{
		switch (currentButtonType)
		{
			case E_ButtonType.Upgrade:
				UpgradeSupporter(1);
				break;

			case E_ButtonType.Skill:
				// The skill icons are redrawn only when the unlock call returns true; the border
				// after evolving follows the same rule.
				if (GameController.Instance.UnlockSupporterPassiveSkill(supporterData.id))
				{
					UpdatePassiveSkill();
                }
				break;

			case E_ButtonType.Evolve:
				if (GameController.Instance.EvolveSupporter(supporterData.id))
				{
					UpdateBorder();
                }
				break;

			case E_ButtonType.Recover:
				// Recovery passes 0f as its second argument, the same 0f used to compute the
				// displayed crystal price.
				GameController.Instance.RecoverSupporter(supporterData.id, 0f);
				break;
		}
	}

	void OnClickUpgradeXButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
		// Recomputed from current gold at click time, not taken from the value shown on the
		// button.
		int amountX = supporterData.GetUpgradableLevel(SingletonResources<DataCenter>.Instance.Gold);

		if (amountX >= 100)
		{
			UpgradeSupporter(100);
		}
		else if (amountX >= 10)
		{
			UpgradeSupporter(amountX);
		}
	}

	public void OnClickInfoButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
		InterfaceController.Instance.ShowSupporterWindow(supporterData.id);
	}

	void OnDestroy()
	{
		if (supporterData != null)
			supporterData.onDeadTimerUpdate -= OnDeadTimerUpdate;
	}

	void OnDeadTimerUpdate(float deadTime)
	{
		// Skips the update when the text reference is null or, through Unity's overloaded
		// equality, already destroyed.
		if (timeToRecoverText != null)
		{
			timeToRecoverText.text = string.Format(Localization.Instance.Get("supporter_time_to_recover"), deadTime.ToTimeFormat());
		}
	}
}
