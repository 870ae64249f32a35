/*
 * A target that moves toward random points inside a circle around a fixed center and picks a new
 * point each time it arrives. It hides itself once its duration has passed. Show sets it up and
 * makes it visible, and IsShow reports the GameObject's active state.
 */
using UnityEngine;

public class WeakPoint : MonoBehaviour
{
    public const string TAG = "WeakPoint";

    private readonly Vector2 weakPointCenterPosition = new Vector2(0.0f, 1.5f);

    private Vector3 fromPosition;
    private Vector3 toPosition;

    private float duration;
    private float size;
    private float speed;

    private float time;
    private float modifier;
    private float factor;

    public bool IsShow
    {
        get
        {
            return gameObject.activeSelf;
        }
    }

    public void Show(Vector3 position, Vector3 scale, float duration, float speed)
    {
        this.duration = duration;
        this.speed = speed;

        transform.position = position;
        transform.localScale = scale;

        gameObject.SetActive(true);

        time = 0.0f;

        Refresh();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void Refresh()
    {
        fromPosition = transform.position;
        toPosition = Random.insideUnitCircle * SingletonScriptableObject<GameConfig>.Instance.baseWeakPointRadius + weakPointCenterPosition;
        // Makes factor reach 1 after distance / speed seconds, so speed is in units per second;
        // for example, a distance of 2 at speed 0.5 gives 0.25 per second, or 4 seconds.
        modifier = 1.0f / Vector3.Distance(fromPosition, toPosition) * speed;
        factor = 0.0f;
    }

    private void Update()
    {
        time += Time.deltaTime;
        // After hiding, the rest of this frame still runs; Update stops on later frames because
        // the object is inactive.
        if (time >= duration)
        {
            Hide();
        }

        factor += Time.deltaTime * modifier;
        // Lerp clamps factor to 1, so any overshoot lands exactly on the target before a new one
        // is chosen.
        transform.position = Vector3.Lerp(fromPosition, toPosition, factor);

        if (factor >= 1.0f)
        {
            Refresh();
        }
    }
}
