// The updator hub: ticks every IUpdator each frame.
using UnityEngine;
using System.Collections.Generic;

public class UpdatorManager
{
    private static UpdatorManager m_instance = null;
    private List<IUpdator> m_updators = new List<IUpdator>();
    private UpdatorBehaviour m_behaviour;

    public static UpdatorManager GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new UpdatorManager();
        }
        return m_instance;
    }

    /// <summary>
    /// Registers the event hub, so posted events are delivered on the next frame, and makes the
    /// behaviour that ticks (again, if it was destroyed).
    /// </summary>
    public void Initialize()
    {
        if (!m_updators.Contains(EventManager.GetInstance()))
        {
            m_updators.Add(EventManager.GetInstance());
        }
        if (m_behaviour == null)
        {
            GameObject go = new GameObject("UpdatorManager");
            Object.DontDestroyOnLoad(go);
            m_behaviour = go.AddComponent<UpdatorBehaviour>();
        }
    }

    void UpdateAll(float time)
    {
        for (int i = 0; i < m_updators.Count; i++)
        {
            m_updators[i].UpdateByTime(time);
        }
    }

    class UpdatorBehaviour : MonoBehaviour
    {
        void Update()
        {
            GetInstance().UpdateAll(Time.deltaTime);
        }
    }
}
