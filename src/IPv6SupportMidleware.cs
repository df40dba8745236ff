// The IPv6/NAT64 helper: picks the address and family SocketManager connects with.
using System;
using System.Net;
using System.Net.Sockets;

public class IPv6SupportMidleware
{
    /// <summary>
    /// A literal IP is returned as is. A name resolves to its first IPv4 address, or to IPv6 only when
    /// it has none; a failed lookup hands the name back so the connect itself fails.
    /// </summary>
    public static void getIPType(string host, string port, out string ip, out AddressFamily family)
    {
        ip = host;
        family = AddressFamily.InterNetwork;
        IPAddress addr;
        if (IPAddress.TryParse(host, out addr))
        {
            family = addr.AddressFamily;
            return;
        }
        try
        {
            IPAddress[] list = Dns.GetHostAddresses(host);
            addr = Array.Find(list, a => a.AddressFamily == AddressFamily.InterNetwork) ??
                   Array.Find(list, a => a.AddressFamily == AddressFamily.InterNetworkV6);
            if (addr != null)
            {
                ip = addr.ToString();
                family = addr.AddressFamily;
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning("getIPType " + host + ": " + e.Message);
        }
    }
}
