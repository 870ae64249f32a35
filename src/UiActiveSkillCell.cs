/*
 * Draws one active skill in a scrolling list and decides its visibility from the hero level. A
 * skill the hero can use shows price, level and description; a skill whose predecessor is owned
 * shows a locked placeholder with its unlock level; any other skill is hidden. The button forwards
 * to GameController.UpgradeActiveSkill.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiActiveSkillCell : UiScrollCell
{
	[SerializeField]
	Image iconImage;
	[SerializeField]
	Text nameText;
	[SerializeField]
	Text descriptionText;
	[SerializeField]
	Text levelText;
	[SerializeField]
	Text priceText;
	[SerializeField]
	Button upgradeButton;
	[SerializeField]
	Text upgradeButtonText;
	[SerializeField]
	GameObject noticeIcon;

	ActiveSkill activeSkill;

	public void Init(ActiveSkill activeSkill)
	{
		this.activeSkill = activeSkill;

		iconImage.sprite = Resources.Load<Sprite>("ActiveSkillIcons/ActiveSkillIcon_" + activeSkill.id);
		nameText.text = Localization.Instance.Get("askill_name_" + activeSkill.id);
		nameText.color = activeSkill.color;
	}

	public override void UpdateCell()
	{
		base.UpdateCell();

		if (DataCenter.Instance.HeroData.Level >= activeSkill.unlockLevel)
		{
			gameObject.SetActive(true);

			var cost = activeSkill.Price;

			// The button is usable only when gold covers the price, for unlocking and upgrading
			// alike.
			upgradeButton.interactable = (DataCenter.Instance.Gold >= cost);
			priceText.gameObject.SetActive(true);
			priceText.text = cost.ToDecimalDisplay();

			if (activeSkill.Level > 0)
			{
				noticeIcon.SetActive(false);
				iconImage.color = GameConfig.Instance.iconActiveColor;
				levelText.gameObject.SetActive(true);
				levelText.text = string.Format(Localization.Instance.Get("askill_level"), activeSkill.Level);
				// Integer skills show the raw increment and others a percentage, e.g. power 0.05
				// reads "+5%".
				upgradeButtonText.text = string.Format(Localization.Instance.Get("askill_upgrade"), activeSkill.isVariableInteger ? "+" + activeSkill.power : "+" + (float)activeSkill.power * 100 + "%");
			}
			else
			{
				iconImage.color = GameConfig.Instance.iconDisableColor;
				levelText.gameObject.SetActive(false);
				upgradeButtonText.text = Localization.Instance.Get("unlock");

				// A skill not yet owned shows the badge only when it can be bought now.
				if (upgradeButton.interactable)
				{
					noticeIcon.SetActive(true);
				}
				else
				{
					noticeIcon.SetActive(false);
				}
			}

			// Owned skills describe their current Power; an unowned one previews Power plus one
			// power step.
			float dPower = activeSkill.Level > 0 ? (float)activeSkill.Power : ((float)activeSkill.Power + (float)activeSkill.power);
			descriptionText.gameObject.SetActive(true);
			// Non-integer values are shown as percentages by multiplying by 100.
			descriptionText.text = string.Format(Localization.Instance.Get("askill_desc_" + activeSkill.id), activeSkill.isVariableInteger ? dPower : dPower * 100);
		}
		// 이전 단계의 스킬이 잠금해제 되었으면 내 스킬은 활성화되지 않은 상태로 보여준다.
		else if (activeSkill.id > 0 && DataCenter.Instance.ActiveSkillManager.ActiveSkills[activeSkill.id - 1].Level > 0)
		{
			gameObject.SetActive(true);

			noticeIcon.SetActive(false);
			iconImage.color = GameConfig.Instance.iconDisableColor;
			levelText.gameObject.SetActive(false);
			priceText.gameObject.SetActive(false);
			descriptionText.gameObject.SetActive(false);
			upgradeButton.interactable = false;
			upgradeButtonText.text = string.Format(Localization.Instance.Get("askill_unlock_level"), activeSkill.unlockLevel);
		}
		else
		{
			// Reached for skill 0 below its unlock level, since it has no predecessor to check,
			// and for any skill whose predecessor is not owned.
			gameObject.SetActive(false);
		}
	}

	public void OnClickUpgradeButton()
	{
		GameController.Instance.UpgradeActiveSkill(activeSkill.id);
	}
}
