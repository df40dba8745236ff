// The analytics ("dlog") recorder; no dlog server is named, so events are kept and logged.
using UnityEngine;
using System.Collections.Generic;

public class EventRecordManager
{
    public struct DlogEvent
    {
        public int id;
        public float seconds;
        public int status;
    }

    private static EventRecordManager m_instance = null;

    public List<DlogEvent> Events = new List<DlogEvent>();

    public static EventRecordManager GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new EventRecordManager();
        }
        return m_instance;
    }

    //每次游戏进来后先记录: a new game session starts an empty record
    public void Init()
    {
        Events.Clear();
    }

    /// <summary>
    /// startTime is a Time.realtimeSinceStartup snapshot; the event keeps the seconds since then.
    /// </summary>
    public void SendDlogUrlEvent(int id, float startTime = 0, int status = 0)
    {
        DlogEvent e = new DlogEvent();
        e.id = id;
        e.seconds = Time.realtimeSinceStartup - startTime;
        e.status = status;
        Events.Add(e);
        Debug.Log(string.Format("dlog event {0} time {1:F2}s status {2}", id, e.seconds, status));
    }
}
