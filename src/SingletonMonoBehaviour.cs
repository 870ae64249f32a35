/*
 * Gives each component type T one shared Instance: the first object to run Awake registers itself,
 * and if none has, reading Instance creates a new GameObject named after T and adds T to it.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;
    public static T Instance
    {
        get
        {
            // Unity's null check also treats a destroyed instance as null, so a replacement is
            // created.
            if (instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                instance = go.AddComponent<T>();
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance == null)
            instance = GetComponent<T>();
    }
}
