/*
 * Tab header button. SetActive swaps its image between the on and off sprites, and Interactable
 * passes straight through to the underlying Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiTabButton : MonoBehaviour
{
	[SerializeField]
	Button button;

	[SerializeField]
	protected Image image;

	[SerializeField]
	Sprite onSprite;

	[SerializeField]
	Sprite offSprite;

	public bool Interactable
	{
		get
		{
			return button.interactable;
		}

		set
		{
			button.interactable = value;
		}
	}

	public virtual void SetActive(bool value)
	{
		if (value)
		{
			image.sprite = onSprite;
		}
		else
		{
			image.sprite = offSprite;
		}
	}
}
