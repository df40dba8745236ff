// Stand-in for the AppsFlyer attribution wrapper AppsflyerMgr: records and logs each event (nothing is sent).
using System.Collections.Generic;
using UnityEngine;

public static class AppsflyerMgr
{
	/// <summary>"name value" of each event tracked, in order.</summary>
	public static readonly List<string> Events = new List<string>();

	public static void TrackEvent(string eventName, string eventValue)
	{
		Events.Add(eventName + " " + eventValue);
		Debug.Log("AppsFlyer event: " + eventName + " " + eventValue);
	}
}
