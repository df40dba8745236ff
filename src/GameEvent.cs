/*
 * Carries an event type number and an optional parameter list that is created on the first add; an
 * index outside the list, or any index with no list, returns null.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;

public class GameEvent
{
	private int m_eventType;
	private ArrayList m_data;

	public int GetEventType()
	{
		return m_eventType;
	}
	
	public void SetEventType(int val)
	{
		m_eventType = val;
	}
	
	public void SetParamData(ArrayList val)
	{
		m_data = val;
	}
	
	public ArrayList GetParamData()
	{
		return m_data;
	}
	
	public object GetParamDataByIndex(int index)
	{
		object ret = null;
		if (m_data != null)
		{
			if (index >= 0 && index < m_data.Count)
			{
				ret = m_data[index];
			}
		}
		return ret;
	}
	
	public void AddParamData(object data)
	{
		if (m_data == null)
		{
			m_data = new ArrayList();
		}
		m_data.Add(data);
	}
}
