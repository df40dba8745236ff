// Stand-in servers for the game client on 127.0.0.1: the HTTP CDN/user center and the TCP game server.
// Usage: Servers [--http 18080] [--tcp 18081] [--cdn <folder>] [--heartbeat 5]
using System;
using System.IO;
using System.Threading;

namespace Servers
{
    public class StandInServers
    {
        public StandInHttpServer Http;
        public StandInGameServer Game;
        public int HttpPort { get { return Http.Port; } }
        public int TcpPort { get { return Game.Port; } }

        /// <summary>Port 0 picks a free port; the ports taken are in HttpPort and TcpPort.</summary>
        public static StandInServers Start(int httpPort, int tcpPort, string cdnRoot, double heartbeatSeconds = 5)
        {
            StandInServers s = new StandInServers();
            s.Http = new StandInHttpServer(httpPort, cdnRoot);
            s.Game = new StandInGameServer(tcpPort, heartbeatSeconds);
            return s;
        }

        public void Stop()
        {
            Http.Stop();
            Game.Stop();
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            int http = 18080, tcp = 18081;
            double heartbeat = 5;
            string cdn = Path.Combine(AppContext.BaseDirectory, "cdn");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--http": http = int.Parse(args[i + 1]); break;
                    case "--tcp": tcp = int.Parse(args[i + 1]); break;
                    case "--cdn": cdn = args[i + 1]; break;
                    case "--heartbeat": heartbeat = double.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture); break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return;
                }
            }
            StandInServers s = StandInServers.Start(http, tcp, cdn, heartbeat);
            Console.WriteLine("HTTP on 127.0.0.1:{0} (cdn {1}), game server on 127.0.0.1:{2}", s.HttpPort, cdn, s.TcpPort);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
