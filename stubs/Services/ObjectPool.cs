// Stand-in for the object pooling plugin: GameObject extension methods that reuse inactive
// instances of a prefab instead of instantiating new ones.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool
{
    private static readonly Dictionary<GameObject, List<GameObject>> m_free = new Dictionary<GameObject, List<GameObject>>();
    private static readonly Dictionary<GameObject, GameObject> m_prefabOf = new Dictionary<GameObject, GameObject>();

    public static GameObject Spawn(this GameObject prefab) => Spawn(prefab, null);

    public static GameObject Spawn(this GameObject prefab, Vector3 position) => Spawn(prefab, (Vector3?)position);

    /// <summary>
    /// Deactivates the object; one from a pool is also unparented and returned to its prefab's
    /// pool. A destroyed object is ignored.
    /// </summary>
    public static void Recycle(this GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        obj.SetActive(false);
        GameObject prefab;
        if (m_prefabOf.TryGetValue(obj, out prefab))
        {
            obj.transform.SetParent(null);
            List<GameObject> free = FreeList(prefab);
            if (!free.Contains(obj))
            {
                free.Add(obj);
            }
        }
    }

    /// <summary>Reuses an inactive live instance (dropping destroyed ones) or instantiates one.</summary>
    private static GameObject Spawn(GameObject prefab, Vector3? position)
    {
        if (prefab == null)
        {
            throw new System.ArgumentException("The prefab to spawn is null or destroyed.");
        }
        List<GameObject> free = FreeList(prefab);
        GameObject obj = null;
        while (obj == null && free.Count > 0)
        {
            obj = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            if (obj == null)
            {
                m_prefabOf.Remove(obj);
            }
            else if (obj.activeSelf)
            {
                obj = null; // activated elsewhere, so in use
            }
        }
        if (obj == null)
        {
            obj = Object.Instantiate(prefab);
            m_prefabOf[obj] = prefab;
        }
        if (position.HasValue)
        {
            obj.transform.position = position.Value;
        }
        obj.SetActive(true);
        return obj;
    }

    private static List<GameObject> FreeList(GameObject prefab)
    {
        List<GameObject> free;
        if (!m_free.TryGetValue(prefab, out free))
        {
            free = m_free[prefab] = new List<GameObject>();
        }
        return free;
    }
}
