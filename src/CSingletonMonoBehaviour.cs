// The MonoBehaviour singleton base: one instance of T on its own GameObject, kept across scenes.
using UnityEngine;

/// <summary>
/// Instance finds the GameObject named after T, or creates one holding T, and keeps it across
/// scene loads; a destroyed instance is made again on the next access.
/// </summary>
public class CSingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_instance;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = GameObject.Find(typeof(T).Name);
                if (go != null)
                {
                    m_instance = go.GetComponent<T>();
                }
                if (m_instance == null)
                {
                    go = new GameObject(typeof(T).Name);
                    m_instance = go.AddComponent<T>();
                }
                DontDestroyOnLoad(m_instance.gameObject);
            }
            return m_instance;
        }
    }

    public static T CreateInstance()
    {
        return Instance;
    }
}
