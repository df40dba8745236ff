// Stand-in for the game server: TCP on 127.0.0.1 in the CommandPackage/CommandMessage framing
// (package: total length, command count, commands; command: 24-byte head, then the body).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using NCLogin;
using SLua;

namespace Servers
{
    public class StandInGameServer
    {
        readonly TcpListener listener;
        readonly List<NetworkStream> clients = new List<NetworkStream>();
        readonly Dictionary<string, int> roles = new Dictionary<string, int>();
        readonly Dictionary<int, int> keys = new Dictionary<int, int>();
        readonly Random rnd = new Random();
        readonly Timer heartbeat;
        public readonly int Port;
        /// <summary>Every command received, in order (a copy, read position at the body).</summary>
        public readonly ConcurrentQueue<CommandMessage> Received = new ConcurrentQueue<CommandMessage>();

        /// <summary>A heartbeat (command 0, action 0) goes to every client each heartbeatSeconds; 0 sends none.</summary>
        public StandInGameServer(int port, double heartbeatSeconds)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            if (heartbeatSeconds > 0)
                heartbeat = new Timer(_ => SendToAll(0, 0, new byte[0]), null, TimeSpan.FromSeconds(heartbeatSeconds), TimeSpan.FromSeconds(heartbeatSeconds));
            Task.Run(Accept);
        }

        public int ClientCount { get { lock (clients) return clients.Count; } }

        public void Stop()
        {
            heartbeat?.Dispose();
            listener.Stop();
            lock (clients) foreach (NetworkStream s in clients) s.Close();
        }

        /// <summary>Pushes one command, its body the given bytes, to every connected client.</summary>
        public void SendToAll(ushort cmd, ushort action, byte[] payload)
        {
            CommandMessage m = Command(cmd, action);
            m.WriteBytes(payload, payload.Length);
            CommandPackage p = new CommandPackage();
            p.Push(m);
            lock (clients) foreach (NetworkStream s in clients.ToArray()) Send(s, p);
        }

        static CommandMessage Command(ushort cmd, ushort action)
        {
            CommandMessage m = new CommandMessage();
            m.PutCmd(cmd);
            m.PutAction(action);
            return m;
        }

        static void Send(NetworkStream s, CommandPackage p)
        {
            try { lock (s) s.Write(p.DataBytes(), 0, p.DataSize()); }
            catch (Exception e) { Console.WriteLine("TCP send failed: " + e.Message); }
        }

        async Task Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient c = await listener.AcceptTcpClientAsync();
                    c.NoDelay = true;
                    _ = Task.Run(() => Serve(c));
                }
            }
            catch (Exception) { } // listener stopped
        }

        void Serve(TcpClient c)
        {
            NetworkStream s = c.GetStream();
            lock (clients) clients.Add(s);
            Console.WriteLine("TCP client connected: " + c.Client.RemoteEndPoint);
            try
            {
                byte[] len = new byte[4];
                while (true)
                {
                    s.ReadExactly(len, 0, 4);
                    int size = BitConverter.ToInt32(len, 0);
                    if (size < 8 || size > Constants.STMAXREADBUFSIZE) break;
                    byte[] buf = new byte[size];
                    Array.Copy(len, buf, 4);
                    s.ReadExactly(buf, 4, size - 4);
                    CommandPackage pkg = new CommandPackage(buf, size), reply = new CommandPackage();
                    if (!pkg.CheckIntegrity()) continue;
                    for (int i = pkg.CommandCount(); i > 0; i--)
                    {
                        CommandMessage msg = new CommandMessage();
                        pkg.PopNext(ref msg);
                        Handle(msg, reply);
                    }
                    if (reply.CommandCount() > 0) Send(s, reply);
                }
            }
            catch (Exception e) { Console.WriteLine("TCP client closed: " + e.Message); }
            lock (clients) clients.Remove(s);
            c.Close();
        }

        /// <summary>
        /// 0x1101/0x01 (LoginPB) gets 0x1101/0x02 with the account's role and a fresh key;
        /// 0x1105/0x01 (roleid, key) gets 0x1105/0x02 with 0x01 when the key is the one handed out,
        /// else 0x00. Heartbeat answers are taken; anything else is echoed.
        /// </summary>
        void Handle(CommandMessage msg, CommandPackage reply)
        {
            ushort cmd = msg.Cmd(), action = msg.Action();
            Console.WriteLine("TCP recv 0x{0:X4}/0x{1:X2} ({2} body bytes)", cmd, action, msg.GetCmd());
            Received.Enqueue(msg.Copy());
            if (cmd == 0 && action == 0) return;
            if (cmd == 0x1101 && action == 0x01)
            {
                LoginPB req = Serilizer.Deserialize<LoginPB>(msg.ReadProtoBuf().GetData());
                LoginPB rsp = new LoginPB { accountid = req.accountid, thissvrzoneid = req.thissvrzoneid };
                lock (roles)
                {
                    string acc = req.accountid + "@" + req.thissvrzoneid;
                    if (!roles.TryGetValue(acc, out int roleid)) roles[acc] = roleid = 10001 + roles.Count;
                    rsp.rsprolelist.Add(new RoleInfo { roleid = roleid, validatekey = keys[roleid] = rnd.Next(1, int.MaxValue) });
                }
                CommandMessage m = Command(0x1101, 0x02);
                m.WriteProtobuf(new ByteArray(Serilizer.Serialize(rsp)));
                reply.Push(m);
            }
            else if (cmd == 0x1105 && action == 0x01)
            {
                int roleid = msg.ReadInt(), key = msg.ReadInt();
                bool ok;
                lock (roles) ok = keys.TryGetValue(roleid, out int k) && k == key;
                CommandMessage m = Command(0x1105, 0x02);
                m.WriteByte((byte)(ok ? 0x01 : 0x00));
                reply.Push(m);
            }
            else
            {
                reply.Push(msg);
            }
        }
    }
}
