// The instance pool, keyed by resource id.
using UnityEngine;
using System.Collections.Generic;

public class ResourcePoolManager
{
    private static ResourcePoolManager m_instance = null;
    private Dictionary<int, Stack<GameObject>> m_pools = new Dictionary<int, Stack<GameObject>>();
    private Dictionary<GameObject, int> m_spawned = new Dictionary<GameObject, int>();
    private Transform m_root;

    public static ResourcePoolManager GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new ResourcePoolManager();
        }
        return m_instance;
    }

    /// <summary>
    /// Empties the pools and makes the hidden root that keeps despawned instances across scenes.
    /// </summary>
    public void Initialize()
    {
        m_pools.Clear();
        m_spawned.Clear();
        if (m_root == null)
        {
            GameObject go = new GameObject("ResourcePool");
            Object.DontDestroyOnLoad(go);
            go.SetActive(false);
            m_root = go.transform;
        }
    }

    /// <summary>
    /// A pooled instance of resId, or a new one from the prefab "resId.prefab"; null when neither.
    /// </summary>
    public GameObject SpawnResourceSynchronous(int resId)
    {
        Stack<GameObject> pool;
        if (m_pools.TryGetValue(resId, out pool))
        {
            while (pool.Count > 0)
            {
                GameObject pooled = pool.Pop();
                if (pooled != null)
                {
                    pooled.transform.SetParent(null, false);
                    pooled.SetActive(true);
                    return pooled;
                }
            }
        }
        GameObject go = AssetManager.LoadPrefab(resId + ".prefab");
        if (go != null)
        {
            m_spawned[go] = resId;
        }
        return go;
    }

    /// <summary>
    /// Deactivates the instance and puts it back in its pool; one the pool did not make is only
    /// deactivated.
    /// </summary>
    public void DespawnResource(Transform t)
    {
        if (t == null)
        {
            return;
        }
        GameObject go = t.gameObject;
        go.SetActive(false);
        int resId;
        if (!m_spawned.TryGetValue(go, out resId))
        {
            return;
        }
        Stack<GameObject> pool;
        if (!m_pools.TryGetValue(resId, out pool))
        {
            pool = new Stack<GameObject>();
            m_pools.Add(resId, pool);
        }
        if (!pool.Contains(go))
        {
            if (m_root != null)
            {
                t.SetParent(m_root, false);
            }
            pool.Push(go);
        }
    }
}
