/*
 * A colour swatch button. Set stores an index and tints the swatch, SetOpen shows a lock overlay
 * when the colour is not open, and SetActive swaps the background between the on and off sprites.
 * A click plays a sound and reports the stored index to onClickButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiClanColorButton : MonoBehaviour
{
    public System.Action<int> onClickButton;

    [SerializeField] private Image colorImage;
    [SerializeField] private GameObject lockGO;
    [SerializeField] private Image bgImage;
    [SerializeField] private Sprite onSprite;
    [SerializeField] private Sprite offSprite;

    private int index;

    public void Set(int index, Color color)
    {
        this.index = index;
        colorImage.color = color;
    }

    public void SetOpen(bool value)
    {
        lockGO.SetActive(!value);
    }

    public void SetActive(bool value)
    {
        bgImage.sprite = value ? onSprite : offSprite;
    }

    public void OnClickButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
        onClickButton?.Invoke(index);
    }
}
