/*
 * Sets this object's Image sprite once at start from the localized resource path for its key, then
 * sizes the image to match the sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedImage : MonoBehaviour
{
    [SerializeField]
    private string localizedKey = "INSERT_KEY_HERE";

    private void Start()
    {
        Image image = GetComponent<Image>();

        Sprite sprite = Localization.Instance.GetSprite(localizedKey);

        image.sprite = sprite;
        image.SetNativeSize();
    }
}
