/*
 * Holds the ordered receivers for one event type without duplicates; nulls are ignored on add and
 * remove, and callers get the live list itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class EventReceiverContainer
{
    private List<IEventReceiver> m_container = new List<IEventReceiver>();

	public void AddReceiver(IEventReceiver data)
	{
		if (data != null && !m_container.Contains(data))
		{
			m_container.Add(data);
		}
	}

	public List<IEventReceiver> GetReceiverContainer()
	{
		return m_container;
	}
	
	public int GetReceiverCount()
	{
		return m_container.Count;
	}
	
    public void RemoveData(IEventReceiver data)
    {
        if (data != null)
        {
            if (m_container.Contains(data))
            {
                m_container.Remove(data);
            }
        }
    }
}
