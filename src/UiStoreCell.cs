/*
 * One purchasable store item in a scroll list. Init runs once with a StoreItem to set the icon and
 * description, and to choose which price label to show by currency. UpdateCell runs from the
 * owning table and after each buy click; it refreshes item-specific texts and decides whether the
 * buy button can be pressed. That flag is built in two passes: first by item id, then by currency.
 * An Ads item's ad readiness replaces the id result, while a Crystal item can only narrow it
 * further.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiStoreCell : UiScrollCell
{
	[SerializeField]
	Image iconImage;

	[SerializeField]
	Text descriptionText;

	[SerializeField]
	Text realPriceText;

	[SerializeField]
	Text crystalsPriceText;

	[SerializeField]
	Button buyButton;

	[SerializeField]
	Text buyButtonText;

	/// <summary>
	/// Set by Init. UpdateCell and OnClickBuyButton both read it, so Init must run before either.
	/// </summary>
	StoreItem storeItem;

	public void Init(StoreItem storeItem)
	{
		this.storeItem = storeItem;

		// Icon image
		iconImage.sprite = Resources.Load<Sprite>(string.Format("StoreItemIcons/StoreItemIcon_{0}", storeItem.id));
		// Sizes the icon to the sprite's own pixel rect, so each icon keeps its native dimensions.
		iconImage.rectTransform.sizeDelta = iconImage.sprite.rect.size;

		// Price
		int price = SingletonResources<DataCenter>.Instance.GetStoreItemPrice(storeItem.id);
		// The localized format string is chosen by id, so id 3 uses key store_item_desc_3, and
		// storeItem.value fills its placeholder.
		descriptionText.text = string.Format(Localization.Instance.Get(string.Format("store_item_desc_{0}", storeItem.id)), storeItem.value);

		// Each of these three currencies leaves exactly one price label active; any other currency
		// leaves both labels as they were.
		switch (storeItem.currency)
		{
			case E_Currency.Ads:
				buyButtonText.text = Localization.Instance.Get("store_watch");
				realPriceText.gameObject.SetActive(true);
				realPriceText.text = Localization.Instance.Get("store_free");
				crystalsPriceText.gameObject.SetActive(false);
				break;

			case E_Currency.Real:
				buyButtonText.text = Localization.Instance.Get("store_buy");
				realPriceText.gameObject.SetActive(true);
				realPriceText.text = storeItem.DisplayPrice;
				crystalsPriceText.gameObject.SetActive(false);
				break;

			case E_Currency.Crystal:
				buyButtonText.text = Localization.Instance.Get("store_buy");
				crystalsPriceText.gameObject.SetActive(true);
				crystalsPriceText.text = Mathf.CeilToInt(price).ToString();
				realPriceText.gameObject.SetActive(false);
				break;
		}
	}

	public override void UpdateCell()
	{
		base.UpdateCell();

		// Reset to true first, so each case below only has to disable the button.
		buyButton.interactable = true;

		int price = SingletonResources<DataCenter>.Instance.GetStoreItemPrice(storeItem.id);

		switch (storeItem.id)
		{
			case 0:
			case 3:
				// Gold
				double gold = SingletonResources<DataCenter>.Instance.TotalStageMonsterGold(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage) * (float)storeItem.value;
				descriptionText.text = string.Format(Localization.Instance.Get(string.Format("store_item_desc_{0}", storeItem.id)), gold.ToDecimalDisplay());
				break;

			case 2:
			case 6:
				// Crystals
				descriptionText.text = string.Format(Localization.Instance.Get(string.Format("store_item_desc_{0}", storeItem.id)), ((float)storeItem.value * 100f).ToDecimalDisplay());
				break;

			case 4:
				// Time travel
				long travelTime = SingletonResources<DataCenter>.Instance.GetTimeTravelBonus(false);
				descriptionText.text = string.Format(Localization.Instance.Get(string.Format("store_item_desc_{0}", storeItem.id)), travelTime.ToDecimalDisplay());
				crystalsPriceText.text = price.ToString();
				break;

			case 5:
				// Enabled only while the stage has more enemies than the configured minimum.
				buyButton.interactable = SingletonResources<DataCenter>.Instance.StageManager.EnemyCountInStage > (int)SingletonScriptableObject<GameConfig>.Instance.minEnemyCountInStage;
				break;

			case 7:
				buyButton.interactable = !SingletonResources<DataCenter>.Instance.IsGuardianShield;
				break;

			case 8:
				crystalsPriceText.text = price.ToString();
				break;

			case 9:
				crystalsPriceText.text = price.ToString();
				break;

			case 10:
				buyButton.interactable = !User.IsCollectStarterPack;
				break;

			case 11:
				// Items 11, 12 and 13 stay buyable only while their matching permanent modifier in
				// DataCenter equals exactly 1.
				buyButton.interactable = SingletonResources<DataCenter>.Instance.StoreGoldPermanentModifier == 1f;
				break;

            case 12:
                buyButton.interactable = SingletonResources<DataCenter>.Instance.StoreFragmentsPermanentModifier == 1f;
                break;

            case 13:
                buyButton.interactable = SingletonResources<DataCenter>.Instance.StoreDamagePermanentModifier == 1f;
                break;
        }

		switch (storeItem.currency)
		{
			case E_Currency.Ads:
				// For Ads items, ad readiness alone decides, overwriting whatever the id pass set.
				buyButton.interactable = SingletonMonoBehaviour<AdsController>.Instance.IsReady();
				break;

			case E_Currency.Crystal:
				// Crystal items keep any disable from the id pass, and also need enough crystals
				// and a positive price; a price of 0 disables the button.
				if (buyButton.interactable)
				{
					buyButton.interactable = SingletonResources<DataCenter>.Instance.Crystals >= price && price > 0;
				}
				break;
		}
    }


	public void OnClickBuyButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");

		GameController.Instance.BuyStoreItem(storeItem.id);
		// Refreshes this cell at once, so the button state reflects the purchase without waiting
		// for a table update.
		UpdateCell();
	}
}
