/*
 * One page-number button in a pager. It shows its number and uses the on sprite for the current
 * page and the off sprite otherwise. When clicked, it reports its slot index, not its page number.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiPageNumber : MonoBehaviour
{
    public Action<int> onClickButton;

    /// <summary>
    /// Slot position in the pager, fixed when the slot is created. The page number shown in the
    /// slot changes as the pager slides.
    /// </summary>
    public int Index
    {
        get
        {
            return index;
        }
        set
        {
            index = value;
        }
    }

    public int Number
    {
        get
        {
            return number;
        }
        set
        {
            // The setter updates the label as well. Number and Active are the only members that
            // change the label and the sprite.
            text.text = value.ToString();
            number = value;
        }
    }

    public bool Active
    {
        get
        {
            return active;
        }
        set
        {
            if (value)
            {
                image.sprite = onSprite;
            }
            else
            {
                image.sprite = offSprite;
            }
            active = value;
        }
    }

    [SerializeField]
    private Image image;
    [SerializeField]
    private Text text;

    [Space]
    [SerializeField]
    private Sprite onSprite;
    [SerializeField]
    private Sprite offSprite;

    private int index;
    private int number;
    private bool active;

    public void OnClickButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
        if (onClickButton != null)
        {
            onClickButton.Invoke(index);
        }
    }
}
