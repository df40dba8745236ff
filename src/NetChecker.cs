// The network watcher: logs each change of reachability.
using UnityEngine;

/// <summary>
/// Logs reachability on the first CheckNetStatus call and whenever a later poll sees a change.
/// </summary>
public class NetChecker
{
    public static NetChecker instance = new NetChecker();

    /// <summary>
    /// Lets the first call log even when the status equals m_status's default value.
    /// </summary>
    private bool m_checked = false;
    private NetworkReachability m_status;

    public void CheckNetStatus()
    {
        NetworkReachability status = Application.internetReachability;
        if (!m_checked || status != m_status)
        {
            Debug.Log("Network status: " + status);
            m_status = status;
            m_checked = true;
        }
    }
}
