/*
 * Fades the text in from fully transparent each time the object is enabled, raising alpha by speed
 * per second of scaled time, so speed 2 takes about half a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpacityAnimation : MonoBehaviour
{
    [SerializeField] Text text;
    [SerializeField] float speed;

    void OnEnable() { StartCoroutine(Animation()); }

    IEnumerator Animation()
    {
        var color = text.color;
        var factor = 0f;
        while (factor < 1f)
        {
            factor += Time.deltaTime * speed;
            color.a = factor;
            text.color = color;
            yield return null;
        }
    }
}
