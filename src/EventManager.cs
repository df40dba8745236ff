/*
 * Dispatches integer-typed events to registered receivers, either at once with SendEvent or
 * deferred with PostEvent until UpdateByTime drains the queue. A lazily created single instance
 * maps each event type to an EventReceiverContainer, which keeps receivers unique and in order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SLua;

[CustomLuaClass]
public class EventManager : IUpdator
{
    private static EventManager m_instance = null;
    private Hashtable m_receiverContainer = new Hashtable();
    private List<GameEvent> m_events = new List<GameEvent>();
	
	public static EventManager GetInstance()
	{
		if (m_instance == null)
		{
			m_instance = new EventManager();
		}
		
		return m_instance;
	}

	public void RegisterEventReceiver(IEventReceiver receiver, int type)
	{
        EventReceiverContainer container = null;
        if (m_receiverContainer.ContainsKey(type))
        {
            container = m_receiverContainer[type] as EventReceiverContainer;
        }
        else
        {
            container = new EventReceiverContainer();
            m_receiverContainer.Add(type, container);
        }
        container.AddReceiver(receiver);
	}

	public void UnRegisterEventReceiver(IEventReceiver receiver, int type)
	{
		if (m_receiverContainer.ContainsKey(type))
		{
			EventReceiverContainer container = (EventReceiverContainer)m_receiverContainer[type];
			container.RemoveData(receiver);
            // Empty containers are dropped, so the table holds only types that have receivers.
            if (container.GetReceiverCount() <= 0)
            {
                m_receiverContainer.Remove(type);
            }
		}
	}
	
	public void SendEvent(int type, GameEvent e)
	{
		if (m_receiverContainer.ContainsKey(type))
		{
			EventReceiverContainer container = (EventReceiverContainer)m_receiverContainer[type];
			List<IEventReceiver> receivers = container.GetReceiverContainer();
			e.SetEventType(type);
			// Receivers run from last to first on the live list, so one that unregisters itself in
			// OnEvent does not shift those still waiting.
			for (int i = receivers.Count - 1; i >= 0; i--)
			{
				receivers[i].OnEvent(e);
			}
		}
	}

	public void SendEvent(int type)
    {
        SendEvent(type, new GameEvent());
	}

	public void PostEvent(int type, GameEvent e)
	{
	    // The type is stored when the event is posted and read back when the queue is drained.
	    e.SetEventType(type);
		m_events.Add(e);
	}
	
	public void PostEvent(int type)
    {
        PostEvent(type, new GameEvent());
	}
	
    /// <summary>
    /// Only the events queued before this call are sent; one posted from inside a handler stays
    /// queued for the next call.
    /// </summary>
    public void UpdateByTime(float time)
    {
		int count = m_events.Count;
		for (int i = 0; i < count; i++)
		{
            GameEvent evt = m_events[i];
            SendEvent(evt.GetEventType(), evt);
		}
		
		m_events.RemoveRange(0, count);
    }
}
