/*
 * Like the MonoBehaviour singleton, but the fallback instantiates a copy of a Resources prefab
 * whose name matches T's class name, so that prefab must exist.
 */
using UnityEngine;

public class SingletonResources<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;
    public static T Instance
	{
		get
		{
            if (!instance)
                instance = Instantiate(Resources.Load<T>(typeof(T).Name));
			return instance;
		}
	}

    protected virtual void Awake()
	{
		if (instance == null)
			instance = GetComponent<T>();
	}
}
