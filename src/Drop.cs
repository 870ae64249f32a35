/*
 * A pooled currency pickup. Init resets it and launches it with physics. Its first hit on layer 10
 * makes it collectable, and one second later it freezes and joins DropController's auto-collect
 * list. Collect (a direct pickup) and AutoCollect (a DropController flush) each clear canCollect,
 * so a drop is credited once. Each then flies the drop along animationCurve to the counter for its
 * currency, credits Value to GameController and returns the object to ObjectPool. Collect also
 * cancels the pending registration or takes the drop off the list.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Drop : MonoBehaviour
{
    public const string TAG = "Drop";

    public double Value { get; private set; }
    public E_Currency Currency { get; private set; }

    [SerializeField]
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private CircleCollider2D circleCollider2D;
    [SerializeField]
    private Rigidbody2D rigidBody2D;
    [SerializeField]
    private AnimationCurve animationCurve;

    /// <summary>
    /// Non-null only while the one-second landing delay runs; Collect uses it to tell whether the
    /// drop is already in DropController's list.
    /// </summary>
    private Coroutine delayAddAutoCollectCoroutine;
    /// <summary>
    /// True from landing until a collect starts.
    /// </summary>
    private bool canCollect;

    public void Init(E_Currency currency, double value, Vector2 force)
    {
        // Pooled objects keep state from their last use, so it is reset here.
        delayAddAutoCollectCoroutine = null;
        canCollect = false;

        Value = value;
        Currency = currency;

        // Sprite indices follow the order Gold, Crystal, Fragment, Like; any other currency keeps
        // the sprite from the last use.
        switch (Currency)
        {
            case E_Currency.Gold:
                {
                    spriteRenderer.sprite = DropController.Instance.currencyIconSprites[0];
                    break;
                }
            case E_Currency.Crystal:
                {
                    spriteRenderer.sprite = DropController.Instance.currencyIconSprites[1];
                    break;
                }
            case E_Currency.Fragment:
                {
                    spriteRenderer.sprite = DropController.Instance.currencyIconSprites[2];
                    break;
                }
            case E_Currency.Like:
                {
                    spriteRenderer.sprite = DropController.Instance.currencyIconSprites[3];
                    break;
                }
        }

        rigidBody2D.isKinematic = false;
        // Velocity is zeroed first so leftover motion on a recycled object does not add to the
        // launch force.
        rigidBody2D.velocity = Vector2.zero;
        rigidBody2D.AddForce(force);
    }

    public bool Collect()
    {
        // Returns false before landing or once a collect has started, telling the caller nothing
        // was picked up.
        if (!canCollect)
        {
            return false;
        }
        canCollect = false;

        rigidBody2D.Sleep();
        rigidBody2D.isKinematic = true;

        // A running coroutine means the drop has not been listed yet, so stopping it is enough;
        // otherwise it is listed and must be removed so a later flush skips it.
        if (delayAddAutoCollectCoroutine != null)
        {
            StopCoroutine(delayAddAutoCollectCoroutine);
            delayAddAutoCollectCoroutine = null;
        }
        else
        {
            DropController.Instance.RemoveAutoCollect(this);
        }

        StartColelct();

        return true;
    }

    public void AutoCollect()
    {
        if (!canCollect)
        {
            return;
        }
        // The list entry stays; DropController clears the whole list after flushing.
        canCollect = false;

        StartColelct();
    }

    private void StartColelct()
    {
        StartCoroutine(AnimationCollect(InterfaceController.Instance.GetCounterPosition(Currency)));
    }

    private void EndCollect()
    {
        // Crystal, Fragment and Like amounts are truncated by the casts, so a Value of 2.7 credits
        // 2.
        switch(Currency)
        {
            case E_Currency.Gold:
                {
                    GameController.Instance.ChangeGold(Value);
                    break;
                }
            case E_Currency.Crystal:
                {
                    GameController.Instance.ChangeCrystals((long)Value);
                    break;
                }
            case E_Currency.Fragment:
                {
                    GameController.Instance.ChangeFragments((long)Value);
                    break;
                }
            case E_Currency.Like:
                {
                    GameController.Instance.ChangeLike((int)Value);
                    break;
                }
        }

        ObjectPool.Recycle(gameObject);
    }


    private void OnCollisionEnter2D(Collision2D coll)
    {
        // The null check stops repeated bounces from starting extra delay coroutines.
        if(delayAddAutoCollectCoroutine == null && coll.gameObject.layer == 10)
        {
            delayAddAutoCollectCoroutine = StartCoroutine(DelayAddAutoCollect());
        }
    }

    private System.Collections.IEnumerator DelayAddAutoCollect()
    {
        // Collectable at once on landing, while auto-collect registration waits one second.
        canCollect = true;
        yield return new WaitForSeconds(1.0f);

        rigidBody2D.Sleep();
        rigidBody2D.isKinematic = true;

        DropController.Instance.AddAutoCollect(this);
        delayAddAutoCollectCoroutine = null;
    }

    private System.Collections.IEnumerator AnimationCollect(Vector3 toPosition)
    {
        Vector3 fromPosition = this.transform.position;

        float factor = 0.0f;
        // Speed 1.2 to 1.6 makes the flight last about 0.63 to 0.83 seconds, so drops collected
        // together arrive staggered.
        float speed = Random.Range(1.2f, 1.6f);
        while (factor < 1.0f)
        {
            factor += Time.deltaTime * speed;

            // fromPosition is captured once, and Vector3.Lerp clamps its parameter to 0..1.
            this.transform.position = Vector3.Lerp(fromPosition, toPosition, animationCurve.Evaluate(factor));
            yield return null;
        }

        EndCollect();
    }
}
