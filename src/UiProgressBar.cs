/*
 * Exposes a filled image's fill amount as a progress value, which Unity clamps to the range 0 to
 * 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiProgressBar : MonoBehaviour
{
    [SerializeField]
    private Image filledImage;

    public float Progress
    {
        get
        {
            return filledImage.fillAmount;
        }
        set
        {
            filledImage.fillAmount = value;
        }
    }
}
