/*
 * Row showing one supporter's gain points: its icon, the old value and the newly added points with
 * their damage bonus.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiGainPointCell : MonoBehaviour
{
    [SerializeField] private Image iconImage;
    [SerializeField] private Text gainPointText;
    [SerializeField] private Text oldGainPointText;
    [SerializeField] private Text newGainPointText;

    public void Init(int supporterId, int oldGainPoint, int newGainPoint)
    {
        iconImage.sprite = Resources.Load<Sprite>("SupporterIcons/SupporterIcon_" + supporterId);

        gainPointText.text = Localization.Instance.Get("gain_point");
        oldGainPointText.text = oldGainPoint.ToString();
        // The bonus percent is baseGainPointDamageModifier times newGainPoint times 100: a
        // modifier of 0.01 with 5 points gives 5.
        newGainPointText.text = string.Format(Localization.Instance.Get("gain_point_add"), newGainPoint, GameConfig.Instance.baseGainPointDamageModifier * newGainPoint * 100);
    }
}
