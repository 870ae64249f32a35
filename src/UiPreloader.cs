/*
 * Colour fade used as a preloader. InAnimation fades the image from outColor to inColor, and
 * OutAnimation fades back, each in a coroutine driven by unscaled time. A new fade stops the
 * running one and restarts from factor 0, not from the current colour. Each end event fires once
 * and its listeners are then cleared, so callers subscribe again before every fade.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UiPreloader : MonoBehaviour
{
    public event Action onEndInAnimation;
    public event Action onEndOutAnimation;

    [SerializeField]
    private Image image;
    [SerializeField]
    private Color inColor;
    [SerializeField]
    private Color outColor;
    [SerializeField]
    private float speed;

    private Coroutine animationCoroutine;

    /// <summary>
    /// The preloader starts hidden, and the first fade activates it.
    /// </summary>
    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public bool IsAnimation()
    {
        return animationCoroutine != null;
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    public void InAnimation()
    {
        gameObject.SetActive(true);
        // A stopped fade never raises its end event. Its listeners stay subscribed until a fade of
        // that kind next completes.
        if (animationCoroutine != null)
        {
            StopCoroutine(animationCoroutine);
        }
        animationCoroutine = StartCoroutine(StartInAnimation());
    }

    public void OutAnimation()
    {
        gameObject.SetActive(true);
        if (animationCoroutine != null)
        {
            StopCoroutine(animationCoroutine);
        }
        animationCoroutine = StartCoroutine(StartOutAnimation());
    }

    private IEnumerator StartInAnimation()
    {
        float factor = 0;
        while (factor < 1)
        {
            // Advances by speed * unscaledDeltaTime each rendered frame, so duration is about
            // 1/speed seconds, game pauses included. speed must be positive or the loop never ends.
            factor += speed * Time.unscaledDeltaTime;
            // Color.Lerp clamps the factor to 1, so the last frame lands exactly on inColor even
            // when the factor overshoots.
            image.color = Color.Lerp(outColor, inColor, factor);
            yield return null;
        }
        // This is cleared before the event, so IsAnimation returns false inside handlers and a
        // handler can start a new fade.
        animationCoroutine = null;
        if (onEndInAnimation != null)
        {
            onEndInAnimation.Invoke();
        }
        // Listeners are removed after firing, including any added during the call itself.
        onEndInAnimation = null;
    }

    private IEnumerator StartOutAnimation()
    {
        float factor = 0;
        while (factor < 1)
        {
            factor += speed * Time.unscaledDeltaTime;
            image.color = Color.Lerp(inColor, outColor, factor);
            yield return null;
        }
        animationCoroutine = null;
        if (onEndOutAnimation != null)
        {
            onEndOutAnimation.Invoke();
        }
        onEndOutAnimation = null;
        // Hidden only after the fade-out handler has run, unless the handler started another fade.
        if (animationCoroutine == null)
            gameObject.SetActive(false);
    }
}
