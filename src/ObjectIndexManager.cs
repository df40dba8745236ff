// The object registry: an int index per GameObject, so Lua can name objects by number.
using System.Collections.Generic;
using UnityEngine;

public class ObjectIndexManager : Singleton<ObjectIndexManager>
{
    private int m_lastIndex;

    private Dictionary<int, GameObject> m_objects = new Dictionary<int, GameObject>();

    /// <summary>
    /// Indices start at 1 and are never reused.
    /// </summary>
    public int AddGameObject(GameObject obj)
    {
        m_lastIndex++;
        m_objects.Add(m_lastIndex, obj);
        return m_lastIndex;
    }

    /// <summary>
    /// Null for an unknown index or a destroyed object; a destroyed object's index is dropped.
    /// </summary>
    public GameObject GetGameObjectByIndex(int index)
    {
        GameObject obj;
        if (!m_objects.TryGetValue(index, out obj))
        {
            return null;
        }
        if (obj == null)
        {
            m_objects.Remove(index);
            return null;
        }
        return obj;
    }
}
