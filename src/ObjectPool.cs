using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances per prefab: Spawn takes a recycled instance or makes a new one, Recycle hides an
/// instance until the next Spawn. An object that did not come from the pool is destroyed instead.
/// </summary>
public static class ObjectPool
{
    private static Dictionary<GameObject, List<GameObject>> pooled = new Dictionary<GameObject, List<GameObject>>();
    private static Dictionary<GameObject, GameObject> prefabs = new Dictionary<GameObject, GameObject>();

    public static GameObject Spawn(GameObject prefab)
    {
        return Spawn(prefab, null, prefab.transform.localPosition);
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position)
    {
        return Spawn(prefab, null, position);
    }

    public static GameObject Spawn(GameObject prefab, Transform parent)
    {
        return Spawn(prefab, parent, prefab.transform.localPosition);
    }

    private static GameObject Spawn(GameObject prefab, Transform parent, Vector3 position)
    {
        List<GameObject> list;
        if (!pooled.TryGetValue(prefab, out list))
        {
            list = new List<GameObject>();
            pooled.Add(prefab, list);
        }

        // Instances left from an unloaded scene are gone, so they are dropped here.
        list.RemoveAll(item => item == null);

        GameObject instance;
        if (list.Count > 0)
        {
            instance = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            instance.transform.SetParent(parent, false);
        }
        else
        {
            instance = Object.Instantiate(prefab, parent);
            prefabs[instance] = prefab;
        }

        instance.transform.localPosition = position;
        instance.SetActive(true);
        return instance;
    }

    public static void Recycle(GameObject instance)
    {
        GameObject prefab;
        if (!prefabs.TryGetValue(instance, out prefab))
        {
            Object.Destroy(instance);
            return;
        }

        instance.SetActive(false);
        if (!pooled[prefab].Contains(instance))
        {
            pooled[prefab].Add(instance);
        }
    }
}
