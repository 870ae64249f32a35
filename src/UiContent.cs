/*
 * Base class for showable UI content: the first Show runs Init, which sets isInit, and later Shows
 * call UpdateContent instead; overrides of Init must call base.Init.
 */
using UnityEngine;

public class UiContent : MonoBehaviour
{
    protected bool isInit;

    public bool IsInit { get { return isInit; } }

    public virtual void Show()
    {
        gameObject.SetActive(true);

        if (!isInit)
        {
            Init();
        }
        else
        {
            UpdateContent();
        }
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    protected virtual void Init()
    {
        isInit = true;
    }

    public virtual void UpdateContent()
    {
    }
}
