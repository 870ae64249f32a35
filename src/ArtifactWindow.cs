/*
 * Fills a detail panel for one artifact, chosen by id from the data center. An owned artifact
 * (Level above zero) shows its current level, damage and effect, plus a sell panel with a crystal
 * price and a return value from config. An artifact that is not owned shows level 1 with base
 * values and no sell panel. The window only displays; selling and closing go to the caller through
 * two callbacks, which Hide clears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ArtifactWindow : Window
{
  [SerializeField] Image iconImage;
  [SerializeField] Image borderImage;
  [SerializeField] Text nameText;
  [SerializeField] Text levelText;
  [SerializeField] Text damageText;
  [SerializeField] Text effectText;
  [SerializeField] GameObject sellPanelGO;
  [SerializeField] Text sellQuestionText;
  [SerializeField] Text sellPriceText;
  [SerializeField] Button sellButton;
  [SerializeField] Text sellButtonText;
  Artifact artifact;
  public Action onClickCloseButton;
  public Action onClickSellButton;

  public void Show(int artifactId, bool animation = true)
  {
    base.Show (animation);
    this.artifact = SingletonResources<DataCenter>.Instance.ArtifactManager.Artifacts [artifactId];
    // Sprite paths are built from the id and the rarity; for example, id 3 loads
    // "ArtifactIcons/ArtifactIcon_3".
    this.iconImage.sprite = Resources.Load <Sprite>("ArtifactIcons/ArtifactIcon_" + artifact.id);
    this.borderImage.sprite = Resources.Load <Sprite>("Borders/Border_" + artifact.rarity);
    this.nameText.text = Localization.Instance.Get("artifact_name_" + artifact.id);
    if (artifact.Level > 0)
    {
      this.levelText.text = string.Format (Localization.Instance.Get ("artifact_level"), artifact.Level);
      // The modifier is shown as a whole percent: 1.25 becomes 125, and the int cast drops any
      // fraction.
      this.damageText.text = string.Format (Localization.Instance.Get ("artifact_damage"), (int)(artifact.DamageModifier * 100f));
      // Integer-type effects are shown as they are; other effects are scaled to a percent, so 0.15
      // shows as 15.
      this.effectText.text = string.Format (Localization.Instance.Get ("artifact_effect_" + artifact.id), artifact.isVariableInteger ? (float)artifact.EffectValue:(float)artifact.EffectValue * 100f);
      // Both the sell price and the return value depend on how many artifacts are owned.
      int count = (int)SingletonResources<DataCenter>.Instance.ArtifactManager.OwnedArtifactCount;
      long price = SingletonScriptableObject<GameConfig>.Instance.GetArtifactSellPrice (count);
      long returnValue = SingletonScriptableObject<GameConfig>.Instance.GetArtifactReturnValue (artifact.Level, count, artifact.costCoX, artifact.costCoY);
      sellPanelGO.SetActive (true);
      sellQuestionText.text = string.Format (Localization.Instance.Get ("artifact_sell_question"), returnValue.ToDecimalDisplay ());
      sellPriceText.text = price.ToDecimalDisplay ();
      sellButtonText.text = Localization.Instance.Get ("artifact_sell");
      // Selling costs crystals, and the button is enabled only when the balance is at least the
      // price; an equal balance is enough.
      sellButton.interactable = SingletonResources<DataCenter>.Instance.Crystals >= price;
    }
    else
    {
      // Not owned: the artifact is shown as level 1 with base values, and no sell option is
      // offered.
      this.levelText.text = string.Format (Localization.Instance.Get ("artifact_level"), 1);
      this.damageText.text = string.Format (Localization.Instance.Get ("artifact_damage"), (int)(artifact.baseDamageModifier * 100f));
      this.effectText.text = string.Format (Localization.Instance.Get ("artifact_effect_" + artifact.id), artifact.isVariableInteger ? (float)artifact.baseEffectValue:(float)artifact.baseEffectValue * 100f);
      sellPanelGO.SetActive (false);
    }
  }

  public override void Hide (bool animation = true)
  {
    base.Hide (animation);
    this.onClickCloseButton = null;
    this.onClickSellButton = null;
  }

  public override void OnClickCloseButton ()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound ("Sounds/Click");
    if (this.onClickCloseButton != null)
      this.onClickCloseButton ();
  }

  public void OnClickSellButton()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound ("Sounds/Click");
    if (this.onClickSellButton != null)
      this.onClickSellButton ();
  }
}
