/*
 * CreatePing makes a new GameObject with this component and stores the target IP and callback.
 * StartCheckPing stops any running poll and starts a coroutine that checks a Unity Ping every 0.1
 * s. The callback gets the round-trip time in milliseconds when the ping completes, or -1 after
 * about s_timeout seconds. In either case the GameObject is destroyed, but only when a callback
 * was set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PingTool : MonoBehaviour 
{
	private PingTool _instance;
	private string s_ip = string.Empty;
	private int s_timeout = 30;

	public static PingTool CreatePing(string ip, System.Action<int> callback)
	{
		PingTool pt = new GameObject("PingTool", new System.Type[] { typeof(PingTool) }).GetComponent<PingTool>();
		pt.s_ip = ip;
		pt.s_callback = callback;
		return pt;
	}
	float timer = 0f;
	System.Action<int> s_callback;
	Coroutine m_ping;
	public void StartCheckPing()
	{
		if (m_ping != null) StopCoroutine(m_ping);
		m_ping = StartCoroutine(PingConnect());
	}
		 
	IEnumerator PingConnect()
	{
		Ping pingObj = new Ping(s_ip);
		int addTime = 0;
		// 30 s at ten checks per second gives 300. addTime is tested before it is incremented, so
		// the timeout fires after the 302nd wait, about 30.2 s.
		int requestCount = s_timeout * 10;
		while (!pingObj.isDone)
		{
			yield return new WaitForSeconds(0.1f);
			if (addTime > requestCount)
			{
				Debug.LogError("internet error or packet loss!!! ping.time:" + pingObj.time);
				addTime = 0;
				if (s_callback != null)
				{
					s_callback(-1);
					Destroy(gameObject);
				}
				yield break;
			}
			addTime++;
		}
		if (pingObj.isDone)
		{
			Debug.LogError("ping通了 s_ip = " + s_ip+ " addTime =  " + addTime + " ||| " + requestCount  + ":" + pingObj.time);
			if (s_callback != null)
			{
				s_callback(pingObj.time);
				Destroy(gameObject);
			}
			yield return null;
		}
	}

    private void OnDestroy()
    {
		s_ip = string.Empty;
		s_timeout = 30;
		s_callback = null;
		if (_instance != null)
		{
			_instance = null;
		}
	}
}
