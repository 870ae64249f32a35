/*
 * Shows one gift. The icon and the text key are both picked by the integer value of the gift's
 * currency, and the gift's formatted value fills the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiGiftView : MonoBehaviour
{
    [SerializeField] private Image iconImage;
    [SerializeField] private Text valueText;

    public void Init(Gift gift)
    {
        iconImage.sprite = Resources.Load<Sprite>("GiftIcons/GiftIcon_" + (int)gift.currency);
        valueText.text = string.Format(Localization.Instance.Get("gift_currency_" + (int)gift.currency), gift.GetValueDisplay());
    }
}
