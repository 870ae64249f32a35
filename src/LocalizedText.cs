/*
 * Fills this object's Text once at start with the localized string for its key; later language
 * changes are not picked up here.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
	[SerializeField]
	private string localizedKey = "INSERT_KEY_HERE";

	private void Start()
	{
		Text text = GetComponent<Text>();
		
		text.text = Localization.Instance.Get(localizedKey);
	}
}
