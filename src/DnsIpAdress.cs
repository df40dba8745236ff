/*
 * Resolves a host name or address string with Dns.GetHostEntry and writes every resolved address
 * to the console. For IPv6 entries it also writes the scope id, the address text and each raw byte
 * on its own line. Exceptions from resolution are caught and printed, not rethrown.
 */
using System.Net;
using System.Text;
using System.Net.Sockets;
using UnityEngine;
using System;

public class DnsIpAdress
{
    public   static void IPAddress(string server)
    {
        try
        {
            //host, ip, aliases
            IPHostEntry hostEnt = Dns.GetHostEntry(server);

            //地址   
            foreach (IPAddress addr in hostEnt.AddressList)
            {
                Console.WriteLine("ipv4域名" + addr.ToString());
                if (addr.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    Console.WriteLine("ip地址" + addr.ScopeId.ToString());

                    Console.WriteLine("ipv6域名" + addr.ToString());
                    // An IPv6 address gives 16 bytes, so 16 numeric lines come before the blank
                    // separator.
                    byte[] bt = addr.GetAddressBytes();
                    foreach (byte b in bt)
                    {
                        Console.WriteLine(b);
                    }
                    Console.WriteLine("\r\n");
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("错误码：" + e.ToString());
        }
    }
}
