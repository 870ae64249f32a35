/*
 * Turns the object about its Z axis in steps of angle degrees every deltaTime seconds of unscaled
 * time, so it keeps turning when Time.timeScale is zero.
 */
using UnityEngine;

public class Rotation : MonoBehaviour
{
    [SerializeField] float angle;
    [SerializeField] float deltaTime;
    Transform transform;
    float factor;
    private void Awake()
    {
        transform = GetComponent<Transform>();
    }
    void Update()
    {
        // Resetting to 0 drops any overshoot, so with deltaTime 0.1 and 0.03-second frames each
        // step waits 0.12 s.
        factor += Time.unscaledDeltaTime;
        if (factor >= deltaTime)
        {
            transform.Rotate(0, 0, angle);
            factor = 0;
        }
    }
}
