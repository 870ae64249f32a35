/*
 * Shop cell for one skin. Init sets the icon, name and effect text from the skin id, and
 * UpdateCell switches between the owned and for-sale states. Owned skins show a dress button,
 * which is disabled while that skin is worn. Unowned skins show a buy button with the price in
 * crystals or event points, enabled only when the player can pay. Button clicks forward the skin
 * id to the callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiSkinCell : MonoBehaviour
{
    public Action<int> onClickSelectButton;
    public Action<int> onClickButton;

    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text effectText;
    [SerializeField]
    private Text crystalPriceText;
    [SerializeField]
    private Text eventPointPriceText;
    [SerializeField]
    private Button button;
    [SerializeField]
    private Text buttonText;

    private Skin skin;

    public void Init(Skin skin)
    {
        this.skin = skin;

        // Assets and texts are found by naming convention from the id. For example, id 3 loads
        // SkinIcons/SkinIcon_3 and looks up skin_name_3.
        iconImage.sprite = Resources.Load<Sprite>("SkinIcons/SkinIcon_" + skin.id);
        nameText.text = Localization.Instance.Get("skin_name_" + skin.id);
        // effectValue is a fraction shown as a percent: 0.25 passes 25 to the format string.
        effectText.text = string.Format(Localization.Instance.Get("skin_effect_" + skin.id), skin.effectValue * 100);
    }

    public void UpdateCell()
    {
        if (skin.IsOpen)
        {
            // Owned skins hide both price labels.
            eventPointPriceText.gameObject.SetActive(false);
            crystalPriceText.gameObject.SetActive(false);

            // Compares against the skin currently worn for this skin's type. Only the worn skin
            // disables the button.
            if (SingletonResources<DataCenter>.Instance.HeroData.GetSkinId(skin.skinType) == skin.id)
            {
                button.interactable = false;
                buttonText.text = Localization.Instance.Get("skin_btn_dressed");
            }
            else
            {
                button.interactable = true;
                buttonText.text = Localization.Instance.Get("skin_btn_dress");
            }
        }
        else
        {
            buttonText.text = Localization.Instance.Get("skin_btn_buy");

            // For any other currency, the price labels and the button's interactability keep their
            // previous state.
            switch (skin.currency)
            {
                case E_Currency.Crystal:
                    eventPointPriceText.gameObject.SetActive(false);
                    crystalPriceText.gameObject.SetActive(true);

                    crystalPriceText.text = skin.price.ToString();
                    // A skin is affordable when its price is at most the balance. For example, a
                    // price of 100 with 100 crystals enables buying.
                    button.interactable = skin.price <= SingletonResources<DataCenter>.Instance.Crystals;
                    break;

                case E_Currency.EventPoint:
                    eventPointPriceText.gameObject.SetActive(true);
                    crystalPriceText.gameObject.SetActive(false);

                    eventPointPriceText.text = skin.price.ToString();
                    button.interactable = skin.price <= SingletonResources<DataCenter>.Instance.EventPoint;
                    break;
            }
        }
    }

    /// <summary>
    /// Init must have run first, since both click handlers read skin.id.
    /// </summary>
    public void OnClickSelectButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
        if (onClickSelectButton != null)
        {
            onClickSelectButton.Invoke(skin.id);
        }
    }

    public void OnClickButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
        if (onClickButton != null)
        {
            onClickButton.Invoke(skin.id);
        }
    }
}
