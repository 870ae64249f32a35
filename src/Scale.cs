/*
 * Pulses the object's uniform scale by replaying scaleCurve from 0 to 1 in a loop, speed times per
 * second of unscaled time; SetEnabled switches the pulse and puts the scale back to one.
 */
using UnityEngine;

public class Scale : MonoBehaviour
{
    [SerializeField] AnimationCurve scaleCurve;
    [SerializeField] float speed;
    Transform transform;
    float factor;

    private void Awake()
    {
        transform = GetComponent<Transform>();
    }
    void Update()
    {
        // With speed 2, one pass of the curve takes half a second.
        factor += Time.unscaledDeltaTime * speed;
        if (factor >= 1)
            factor = 0;
        transform.localScale = Vector3.one * scaleCurve.Evaluate(factor);
    }

    public void SetEnabled(bool value)
    {
        // Reset happens only on a real change, so repeating the current state leaves a running
        // pulse untouched.
        if (enabled == value)
            return;
        transform.localScale = Vector3.one;
        factor = 0;
        enabled = value;
    }
}
