// Shared test set-up: a fresh engine and data folder per test, and one set of stand-in servers per run,
// reached the way the program reaches them (the HTTP proxy setting points the code's own URLs at 127.0.0.1).
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Servers;
using SLua;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    static StandInServers servers;
    static readonly LuaState counters = new LuaState();
    protected readonly string DataDir;

    public static StandInServers Servers
    {
        get
        {
            if (servers == null)
            {
                servers = StandInServers.Start(0, 0, Path.Combine(AppContext.BaseDirectory, "cdn"), 0.5);
                Proxy(servers.HttpPort);
            }
            return servers;
        }
    }

    protected GameTest()
    {
        EngineHost.Reset();
        DataDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = DataDir;
    }

    public virtual void Dispose()
    {
        EngineHost.SendApplicationQuit();   // as the program ends: AppEngine leaves the static event hub
        EngineHost.Reset();
        try { Directory.Delete(DataDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
    }

    /// <summary>Steps frames until the condition holds or the real-time deadline passes.</summary>
    protected static void Until(Func<bool> done, float seconds = 20)
    {
        Assert.True(EngineHost.RunUntil(done, seconds), "condition not reached in " + seconds + " s");
    }

    /// <summary>Points the program's HTTP at 127.0.0.1:port, as the device's proxy setting does.</summary>
    protected static void Proxy(int port) { HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port); }

    /// <summary>A listener on a free loopback port, started, that the program's HTTP now goes to.</summary>
    protected static TcpListener ProxyListener()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        Proxy(((IPEndPoint)l.LocalEndpoint).Port);
        return l;
    }

    /// <summary>Writes a bundle (a zip) of the (entry, text) pairs and returns its path.</summary>
    protected static string Bundle(string path, params (string entry, string text)[] entries)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (ZipArchive z = ZipFile.Open(path, ZipArchiveMode.Create))
            foreach (var e in entries)
                using (StreamWriter w = new StreamWriter(z.CreateEntry(e.entry).Open())) w.Write(e.text);
        return path;
    }

    /// <summary>Runs a chunk in the program's Lua state; G reads one of its globals.</summary>
    protected static object Lua(string chunk) { return LuaSvr.mainState.doString(chunk); }
    protected static object G(string name) { return LuaSvr.mainState[name]; }

    /// <summary>A Lua function (in a Lua state of the tests) that counts its calls in the global v; Calls reads the count.</summary>
    protected static LuaFunction Fn(string v) { return (LuaFunction)counters.doString(v + " = 0 return function() " + v + " = " + v + " + 1 end"); }
    protected static int Calls(string v) { return (int)(double)counters[v]; }
}
