using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A number or a short text that rises from a point and fades, then goes back to the pool. Scattered
/// texts start a little aside so hits in a row do not cover each other.
/// </summary>
public class TextFly : MonoBehaviour
{
    [SerializeField]
    private Text text;
    [SerializeField]
    private float duration = 1f;
    [SerializeField]
    private float height = 1f;
    [SerializeField]
    private float scatterRadius = 0.5f;

    public void Play(string text, Vector3 fromPosition, Color color, bool isScatter)
    {
        this.text.text = text;
        this.text.color = color;

        if (isScatter)
        {
            fromPosition += (Vector3)(Random.insideUnitCircle * scatterRadius);
        }
        transform.position = fromPosition;

        StopAllCoroutines();
        StartCoroutine(Animation(fromPosition, color));
    }

    private IEnumerator Animation(Vector3 fromPosition, Color color)
    {
        Vector3 toPosition = fromPosition + new Vector3(0f, height, 0f);
        Color toColor = new Color(color.r, color.g, color.b, 0f);

        float factor = 0f;
        while (factor < 1f)
        {
            factor += Time.deltaTime / duration;
            transform.position = Vector3.Lerp(fromPosition, toPosition, factor);
            text.color = Color.Lerp(color, toColor, factor);
            yield return null;
        }

        ObjectPool.Recycle(gameObject);
    }
}
