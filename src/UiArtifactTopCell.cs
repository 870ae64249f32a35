/*
 * Header row of the artifact list: total damage bonus, owned count out of the configured artifact
 * total, and the price of the next artifact. The buy button spends nothing here; it only opens the
 * gacha window.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiArtifactTopCell : UiScrollCell
{
    [SerializeField] private Text totalDamageText;
    [SerializeField] private Text ownedArtifactText;
    [SerializeField] private Text priceText;
    [SerializeField] private Button buyButton;
    [SerializeField] private Text buyButtonText;

    /// <summary>
    /// Has no setup of its own; the tab still calls it during its Init.
    /// </summary>
    public void Init()
    {

    }

    public override void UpdateCell()
    {
        base.UpdateCell();

        totalDamageText.text = string.Format(Localization.Instance.Get("artifacts_total_damage"), DataCenter.Instance.ArtifactManager.TotalDamageModifier.ToPercent());
        ownedArtifactText.text =  string.Format(Localization.Instance.Get("artifact_owned"), DataCenter.Instance.ArtifactManager.OwnedArtifactCount, GameConfig.Instance.artifactCount);

        // When no artifact remains available, the price shows a dash and the button is disabled
        // with the max label.
        if (DataCenter.Instance.ArtifactManager.AvailableArtifactCount > 0)
        {
            // The price depends only on how many artifacts are owned, cast to int for the config
            // lookup.
            long price = GameConfig.Instance.GetNextArtifactPrice((int)DataCenter.Instance.ArtifactManager.OwnedArtifactCount);
            priceText.text = price.ToDecimalDisplay();
            buyButton.interactable = DataCenter.Instance.Fragments >= price;
            buyButtonText.text = Localization.Instance.Get("artifact_buy");
        }
        else
        {
            priceText.text = "-";
            buyButton.interactable = false;
            buyButtonText.text = Localization.Instance.Get("artifact_buy_max");
        }
    }

    public void OnClickBuyButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");
        InterfaceController.Instance.ShowGachaWindow();
    }
}
