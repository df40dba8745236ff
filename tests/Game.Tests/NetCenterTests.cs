using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text.RegularExpressions;
using NCLogin;
using Servers;
using SLua;
using tutorial;
using UnityEngine;
using Xunit;

// NetCenter against two stand-in game servers, driven by AppEngine's Update/FixedUpdate. NetCenter reads its
// port list on the first StartConnect of the process only, so every test uses the same "p1=p2" list.
public class NetCenterTests : GameTest
{
    static StandInGameServer a, b;
    static string ports;
    static NetCenter Nc { get { return NetCenter.ShareNetCenter(); } }
    StandInGameServer srv; // the server holding this test's link

    static void Start()
    {
        if (a == null) { a = new StandInGameServer(0, 0); b = new StandInGameServer(0, 0); ports = a.Port + "=" + b.Port; }
        CSingletonMonoBehaviour<AppEngine>.Instance.enabled = true;
        a.Received.Clear(); b.Received.Clear();
    }

    /// <summary>Both stand-in servers again, on the same ports, with this heartbeat interval (0: none).</summary>
    static void Listen(double heartbeat)
    {
        a.Stop(); b.Stop();
        a = new StandInGameServer(a.Port, heartbeat); b = new StandInGameServer(b.Port, heartbeat);
    }

    /// <summary>Links to a bare listener on the servers' ports; returns the server's end.</summary>
    static Socket Raw()
    {
        Start();
        a.Stop(); b.Stop();
        TcpListener[] ls = { new TcpListener(IPAddress.Loopback, a.Port), new TcpListener(IPAddress.Loopback, b.Port) };
        foreach (TcpListener l in ls) l.Start();
        Nc.StartConnect("127.0.0.1", ports);
        Until(() => Nc.GetState() == SOCKETSTATE.SS_CONNECTED, 10);
        Socket s = ls.First(l => l.Pending()).AcceptSocket();
        foreach (TcpListener l in ls) l.Stop();
        return s;
    }

    static CommandMessage Got(StandInGameServer s, int cmd, int action)
    {
        return s.Received.LastOrDefault(m => m.Cmd() == cmd && m.Action() == action);
    }

    // Connects and waits until the login handshake got as far as the role login.
    void Connect(string account = "tester", int svr = 1)
    {
        Start();
        Nc.account = account; Nc.svr = svr;
        Nc.StartConnect("127.0.0.1", ports);
        Until(() => Nc.GetState() == SOCKETSTATE.SS_CONNECTED && (srv = Got(a, 0x1105, 1) != null ? a : Got(b, 0x1105, 1) != null ? b : null) != null, 10);
    }

    static void Send(ushort cmd, ushort action, int body)
    {
        CommandMessage m;
        Nc.popReUseNetCmd(out m);
        m.PutCmd(cmd); m.PutAction(action); m.WriteInt(body);
        Nc.SendCMDMessage(ref m);
        Nc.PushReUseNetCmd(m);
    }

    static CommandMessage Next()
    {
        CommandMessage m = null;
        Until(() => { Nc.popReceivedNetCmd(out m); return m != null; }, 10);
        return m;
    }

    static byte[] Pb<T>(T msg)
    {
        byte[] d = Serilizer.Serialize(msg), r = new byte[d.Length + 2];
        BitConverter.GetBytes((ushort)d.Length).CopyTo(r, 0);
        d.CopyTo(r, 2);
        return r;
    }

    public override void Dispose()
    {
        Nc.StopNetCenter();
        base.Dispose();
    }

    [Fact]
    public void ConnectsOnOnePortAndMovesToTheNextOnReconnect()
    {
        Connect();
        StandInGameServer first = srv;
        Connect();
        Assert.NotSame(first, srv);
        Until(() => first.ClientCount == 0, 5);
    }

    [Fact]
    public void RefusedConnectionIsTriedOnceMoreThenClosed()
    {
        Start();
        a.Stop(); b.Stop();
        TextWriter err = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(TextWriter.Synchronized(log));
        try
        {
            Nc.StartConnect("127.0.0.1", ports);
            Until(() => Nc.GetState() == SOCKETSTATE.SS_CLOSED, 10);
        }
        finally
        {
            Console.SetError(err);
            Listen(0);
        }
        Assert.True(Regex.Matches(log.ToString(), "_needRetryConnect").Count == 1, log.ToString());
    }

    [Fact]
    public void ConnectTimeoutIsTriedOnceMoreThenClosed()
    {
        using Socket l = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        l.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        l.Listen(0);
        Socket[] queued = Enumerable.Range(0, 4).Select(i => new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { Blocking = false }).ToArray();
        foreach (Socket c in queued) try { c.Connect(l.LocalEndPoint); } catch (SocketException) { } // a full queue answers no more
        TextWriter err = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(TextWriter.Synchronized(log));
        SocketManager sm = new SocketManager();
        try
        {
            sm.Connect("127.0.0.1", ((IPEndPoint)l.LocalEndPoint).Port);
            Until(() => Nc.GetState() == SOCKETSTATE.SS_CLOSED, 10);
        }
        finally
        {
            Console.SetError(err);
            sm.stopAndDestory(); // its timed-out attempts fail later, with no NetCenter to tell
            foreach (Socket c in queued) c.Dispose();
        }
        Assert.True(Regex.Matches(log.ToString(), "_needRetryConnect").Count == 1 && !log.ToString().Contains("_stopConnectThread"), log.ToString());
    }

    [Fact]
    public void LoginSendsAccountThenFirstRoleAndKeepsRepliesOutOfTheQueue()
    {
        Connect("hero", 7);
        LoginPB login = Serilizer.Deserialize<LoginPB>(Got(srv, 0x1101, 1).ReadProtoBuf().GetData());
        Assert.Equal("hero", login.accountid);
        Assert.Equal(7, login.thissvrzoneid);
        srv.SendToAll(0x1101, 2, Pb(new LoginPB { rsprolelist = { new RoleInfo { roleid = 5, validatekey = 77 }, new RoleInfo { roleid = 6, validatekey = 88 } } }));
        CommandMessage role = null;
        Until(() => (role = Got(srv, 0x1105, 1)).GetInt(24) == 5, 10);
        Assert.Equal(77, role.GetInt(28));
        Send(0x2001, 1, 1); // echoed after the server's answers to both logins
        Assert.Equal(0x2001, Next().Cmd());
        Assert.Null(Nc.getCmdLua());
    }

    [Fact]
    public void HeartbeatIsAnsweredAndNotQueued()
    {
        Connect();
        srv.SendToAll(0, 0, new byte[0]);
        Until(() => Got(srv, 0, 0) != null, 10);
        Send(0x2001, 1, 1);
        Assert.Equal(0x2001, Next().Cmd());
        Assert.Null(Nc.getCmdLua());
    }

    [Fact]
    public void LuaSendsBatchedCommandsAndGetsTheEchoesInOrder()
    {
        Connect();
        new LuaSvr();
        Lua_NetCenter.reg(LuaSvr.mainState.L);
        Lua(@"nc = NetCenter.ShareNetCenter() got = ''
            for i = 1, 20 do local _, m = nc:popReUseNetCmd() m:PutCmd(0x3000 + i) m:PutAction(2) m:WriteInt(i) nc:SendCMDMessage(m) nc:PushReUseNetCmd(m) end
            function poll() local m = nc:getCmdLua() while m do got = got .. m:Cmd() - 0x3000 .. '.' .. m:ReadInt() .. ' ' m = nc:getCmdLua() end return got end");
        string want = string.Concat(Enumerable.Range(1, 20).Select(i => i + "." + i + " "));
        EngineHost.RunUntil(() => (string)Lua("return poll()") == want, 10);
        Assert.Equal(want, G("got"));
        Send(0x2001, 1, 1); Send(0x2002, 1, 2);
        Until(() => Nc.GetAvailableCmdCount() == 2, 10);
        Nc.StopNetCenter();
        Assert.Equal(SOCKETSTATE.SS_INIT, Nc.GetState());
        Assert.Null(Nc.getCmdLua());
        Until(() => srv.ClientCount == 0, 5);
    }

    [Fact]
    public void StopWhileTheServerTalksOrRightAfterConnectingEndsIdle()
    {
        Start();
        Listen(0.002); // heartbeats every 2 ms
        try
        {
            for (int i = 0; i <= 30; i++) // the last round stops as soon as the link is up
            {
                Nc.StartConnect("127.0.0.1", ports);
                Until(() => Nc.GetState() == SOCKETSTATE.SS_CONNECTED && (i == 30 || Got(a, 0, 0) != null || Got(b, 0, 0) != null), 10);
                Nc.StopNetCenter();
                Assert.Equal(SOCKETSTATE.SS_INIT, Nc.GetState());
                Assert.Null(Nc.getCmdLua());
                a.Received.Clear(); b.Received.Clear();
            }
        }
        finally { Listen(0); }
    }

    [Theory]
    [InlineData(0x1241, 0x82, 11)]
    [InlineData(0x1241, 0x97, 12)]
    [InlineData(0x1241, 0x90, 13)]
    [InlineData(0x120A, 0x1D, 14)]
    [InlineData(0x1241, 0x82, -1)] // malformed payload
    public void BattleReportsAndPveResultAreKept(int cmd, int action, int id)
    {
        NetCenter.m_battleReport = null; NetCenter.battleReportID = 0; NetCenter.PVEHeroInfoCD = null; NetCenter.pveErr = -1;
        Connect();
        byte[] body = id < 0 ? new byte[] { 2, 0, 0x0F, 0x01 } : cmd == 0x120A ? Pb(new CSFightPVE { err = id }) : Pb(new SCBattleReport { BattleReportID = id, IsWin = true });
        srv.SendToAll((ushort)cmd, (ushort)action, body);
        CommandMessage m = Next();
        Assert.Equal(cmd, m.Cmd());
        Assert.Equal(action, m.Action());
        if (cmd == 0x120A) { Assert.Equal(id, NetCenter.pveErr); Assert.Equal(id, NetCenter.PVEHeroInfoCD.err); }
        else { Assert.Equal(Math.Max(id, 0), NetCenter.battleReportID); Assert.Equal(id > 0, NetCenter.m_battleReport?.IsWin == true); }
    }

    [Theory]
    [InlineData(65504, true)]  // package of STMAXREADBUFSIZE bytes
    [InlineData(65505, false)] // one byte more: the link is closed
    public void PackageLengthIsBounded(int size, bool delivered)
    {
        Connect();
        srv.SendToAll(0x2003, 1, new byte[size]);
        if (delivered) Assert.Equal(size, Next().GetCmd());
        else Until(() => Nc.GetState() == SOCKETSTATE.SS_CLOSED, 10);
    }

    [Fact]
    public void PackageOfOnlyItsLengthPassesAndPeerCloseMidPackageEndsTheLink()
    {
        try
        {
            using Socket s = Raw();
            s.Send(new byte[] { 4, 0 }); // a 4-byte package, its length read in two parts
            Thread.Sleep(200);
            CommandMessage m = new CommandMessage();
            m.PutCmd(0x2001);
            CommandPackage p = new CommandPackage();
            p.Push(m);
            s.Send(new byte[] { 0, 0 }.Concat(p.DataBytes()).ToArray());
            Assert.Equal(0x2001, Next().Cmd());
            s.Send(new byte[] { 40, 0, 0, 0, 1 });
            s.Shutdown(SocketShutdown.Send);
            Until(() => Nc.GetState() == SOCKETSTATE.SS_CLOSED, 10);
        }
        finally { Listen(0); }
    }

    [Fact]
    public void ReadsPastTheEndAndBadLengthsYieldEmptyValues()
    {
        CommandMessage m = new CommandMessage();
        m.WriteByte(7);
        Assert.Equal(0, m.ReadInt());
        Assert.Equal(0, m.ReadShort());
        Assert.Equal(24, m.GetRPos());
        Assert.Equal(7, m.ReadByte());
        Assert.Equal(0, m.ReadByte());
        Assert.Equal(0.00001f, m.ReadFloat());
        Assert.Equal(29, m.GetRPos());
        foreach (int len in new[] { -1, 5 })
        {
            m.Reset(); m.WriteInt(len); m.WriteInt(0);
            Assert.Equal("", m.ReadString());
            Assert.Equal(28, m.GetRPos());
        }
        m.Reset(); m.WriteString("héllo"); m.WriteUShort(9); m.WriteByte(1);
        Assert.Equal("héllo", m.ReadString());
        Assert.Equal(0, m.ReadProtoBuf().Length);
    }

    [Fact]
    public void ResizeGrowsByAtLeastTheIncrementAndKeepsTheData()
    {
        CommandMessage m = new CommandMessage();
        m.PutCmd(0x1234);
        m.WriteBytes(Enumerable.Range(0, 300).Select(i => (byte)i).ToArray(), 300);
        Assert.Equal(556, m.Capacity());
        m.WriteBytes(new byte[228], 228);
        m.WriteInt(-5);
        Assert.Equal(812, m.Capacity());
        CommandMessage c = m.Copy();
        Assert.Equal(0x1234, c.Cmd());
        Assert.Equal(43, c.GetByte(24 + 299));
        Assert.Equal(-5, c.GetInt(552));
        Assert.Equal(532, c.GetCmd());
    }

    [Theory]
    [InlineData(4, 4, 3, 0, false)]      // more commands counted than present
    [InlineData(4, 4, 1, 0, false)]      // bytes after the counted commands
    [InlineData(4, 28, -30, 0, false)]   // negative body length
    [InlineData(4, -1, 0, 40, false)]    // no more than a head
    [InlineData(65476, -1, 0, 0, true)]  // MAX_PACKAGE_SIZE - 1 bytes
    [InlineData(65477, -1, 0, 0, false)] // MAX_PACKAGE_SIZE bytes
    public void IntegrityCheckRejectsBadFraming(int body2, int at, int value, int cut, bool ok)
    {
        CommandPackage p = new CommandPackage();
        foreach (int n in new[] { 4, body2 })
        {
            CommandMessage m = new CommandMessage();
            m.PutCmd(1);
            m.WriteBytes(new byte[n], n);
            p.Push(m);
        }
        byte[] d = p.DataBytes();
        if (at >= 0) BitConverter.GetBytes(value).CopyTo(d, at);
        CommandPackage r = new CommandPackage();
        r.Duplicate(d, d.Length - cut);
        Assert.Equal(ok, r.CheckIntegrity());
    }
}
