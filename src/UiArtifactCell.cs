/*
 * Scroll row for one artifact. Init sets the icon, border and name, which do not change.
 * UpdateCell hides the whole row while the artifact's level is 0. Otherwise it fills level,
 * damage, effect and upgrade price, and enables upgrading only below the level cap with enough
 * fragments. The tab sets the row order through UpGameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiArtifactCell : UiScrollCell
{
    [SerializeField] private Image iconImage;
    [SerializeField] private Image borderImage;

    [SerializeField] private Text nameText;
    [SerializeField] private Text levelText;
    [SerializeField] private Text damageText;
    [SerializeField] private Text effectText;
    [SerializeField] private Text priceText;
    [SerializeField] private Button upgradeButton;
    [SerializeField] private Text upgradeButtonText;
    [SerializeField] private RectTransform rectTransform;

    private Artifact artifact;

    public void Init(Artifact artifact)
    {
        this.artifact = artifact;

        iconImage.sprite = Resources.Load<Sprite>("ArtifactIcons/ArtifactIcon_" + artifact.id);
        borderImage.sprite = Resources.Load<Sprite>("Borders/Border_" + artifact.rarity);
        nameText.text = Localization.Instance.Get("artifact_name_" + artifact.id);
    }

    public override void UpdateCell()
    {
        base.UpdateCell();

        if (artifact.Level > 0)
        {
            gameObject.SetActive(true);

            levelText.gameObject.SetActive(true);
            damageText.gameObject.SetActive(true);
            effectText.gameObject.SetActive(true);
            priceText.gameObject.SetActive(true);
            upgradeButton.gameObject.SetActive(true);

            levelText.text = string.Format(Localization.Instance.Get("artifact_level"), artifact.Level);
            // The damage modifier is shown as a truncated whole percent: 0.257 is shown as 25.
            damageText.text = string.Format(Localization.Instance.Get("artifact_damage"), (int)(artifact.DamageModifier * 100));
            // Artifacts flagged as integer show their effect value as is; the others hold a
            // fraction that is scaled by 100, so 0.05 is shown as 5.
            effectText.text = string.Format(Localization.Instance.Get("artifact_effect_" + artifact.id), artifact.isVariableInteger ? artifact.EffectValue : artifact.EffectValue * 100);

            // A levelMax of -1 means no cap, so only a capped artifact already at its maximum
            // reaches the else branch.
            if (artifact.levelMax == -1 || artifact.Level < artifact.levelMax)
            {
                long price = GameConfig.Instance.GetArtifactUpgradePrice(artifact.Level, artifact.costCoX, artifact.costCoY);

                priceText.text = price.ToDecimalDisplay();
                upgradeButton.interactable = DataCenter.Instance.Fragments >= price;
                // The button text previews the next level's damage percent and the base effect
                // step, scaled the same way as the effect text.
                upgradeButtonText.text = string.Format(Localization.Instance.Get("artifact_upgrade_" + artifact.id), (int)(artifact.NextDamageModifier * 100), artifact.isVariableInteger ? artifact.baseEffectValue : artifact.baseEffectValue * 100);
            }
            else
            {
                priceText.text = "-";
                upgradeButton.interactable = false;
                upgradeButtonText.text = Localization.Instance.Get("artifact_upgrade_max");
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves this row to the end of its parent's children; calling it for each row in turn leaves
    /// the rows in that calling order.
    /// </summary>
    public void UpGameObject()
    {
        rectTransform.SetAsLastSibling();
    }

    public void OnClickUpgradeButton()
    {
        GameController.Instance.UpgradeArtifact(artifact.id);
        // Redraws this row at once so the new level and price show without waiting for the table.
        UpdateCell();
    }

    public void OnClickInfoButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");
        InterfaceController.Instance.ShowArtifactWindow(artifact.id);
    }
}
