/*
 * Scroll row for the hero. Init loads fixed art and wires a two-button control, where the first
 * button buys one level and the second buys a batch. UpdateCell works out from current gold how
 * many levels are affordable. It labels the batch button with that count and its price, capped at
 * 100, and disables the button below 10. The batch click repeats the same check, so the amount
 * bought follows the gold held at click time rather than at the last redraw.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiHeroCell : UiScrollCell
{
    [SerializeField] private Image iconImage;
    [SerializeField] private Image borderImage;

    [SerializeField] private Text nameText;
    [SerializeField] private Text levelText;
    [SerializeField] private Text damageText;
    [SerializeField] private Text priceText;
    [SerializeField] private Text descriptionText;
    [SerializeField] private UiMultiButton uiMultiButton;

    private HeroData hero;

    public void Init(HeroData hero)
    {
        this.hero = hero;

        iconImage.sprite = Resources.Load<Sprite>("HeroIcon");
        borderImage.sprite = Resources.Load<Sprite>("Borders/Border_4");
        nameText.text = Localization.Instance.Get("hero_name");
        descriptionText.text = Localization.Instance.Get("hero_desc");

        uiMultiButton.onClickFirstButton = OnClickUpgradeButton;
        uiMultiButton.onClickSecondButton = OnClickUpgradeXButton;
        uiMultiButton.Init();
    }

    public override void UpdateCell()
    {
        base.UpdateCell();

        double upgradePrice = hero.BaseUpgradePrice;

        levelText.text = string.Format(Localization.Instance.Get("hero_level"), hero.Level);
        damageText.text = string.Format(Localization.Instance.Get("hero_damage"), hero.Damage.ToDecimalDisplay());
        priceText.text = upgradePrice.ToDecimalDisplay();

        // For example, 250 affordable levels show "+100" with GetPrice(100), 37 show "+37" with
        // GetPrice(37), and 7 disable the button and leave its old text.
        int upgradableLevel = hero.GetUpgradableLevel(DataCenter.Instance.Gold);

        if (upgradableLevel >= 100)
        {
            uiMultiButton.SetInteractable(1, true);
            uiMultiButton.SetText(1, $"+{100}\n{hero.GetPrice(100).ToDecimalDisplay()}");
        }
        else if (upgradableLevel >= 10)
        {
            uiMultiButton.SetInteractable(1, true);
            uiMultiButton.SetText(1, $"+{upgradableLevel}\n{hero.GetPrice(upgradableLevel).ToDecimalDisplay()}");
        }
        else
        {
            uiMultiButton.SetInteractable(1, false);
        }

        // The single-level button is enabled only when gold covers BaseUpgradePrice.
        uiMultiButton.SetInteractable(0, DataCenter.Instance.Gold >= upgradePrice);
        uiMultiButton.SetText(0, string.Format(Localization.Instance.Get("hero_upgrade"), hero.DamageIncrease.ToDecimalDisplay()));
        uiMultiButton.SetAllowMultipleButton(true);
    }

    private void Upgrade(int amount)
    {
        GameController.Instance.UpgradeHeroLevel(amount);
    }

    private void OnClickUpgradeButton()
    {
        Upgrade(1);
    }

    private void OnClickUpgradeXButton()
    {
        // If gold has fallen below 10 affordable levels since the last redraw, neither branch runs
        // and the click does nothing.
        int upgradableLevel = hero.GetUpgradableLevel(DataCenter.Instance.Gold);

        if (upgradableLevel >= 100)
        {
            Upgrade(100);
        }
        else if (upgradableLevel >= 10)
        {
            Upgrade(upgradableLevel);
        }
    }
}
