/*
 * Single-label table cell: Set applies both the text and its colour, given either directly or
 * packed in a Data value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiTextCell : MonoBehaviour
{
    public struct Data
    {
        public string text;

        public Color color;
    }

    [SerializeField]
    private Text text;

    public void Set(Data data)
    {
        Set(data.text, data.color);
    }

    public void Set(string value, Color color)
    {
        text.text = value;
        text.color = color;
    }
}
