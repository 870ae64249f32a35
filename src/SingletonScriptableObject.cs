/*
 * Gives each asset type T one shared Instance, loaded on first use from a Resources asset named
 * after T; the loaded asset itself is returned, not a copy.
 */
using UnityEngine;

public abstract class SingletonScriptableObject<T> : ScriptableObject where T : ScriptableObject
{
	private static T instance;
	public static T Instance
	{
		get
		{
			if (!instance)
                instance = Resources.Load<T>(typeof(T).Name);
			return instance;
		}
	}
}
