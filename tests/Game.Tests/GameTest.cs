// Shared test set-up: a fresh engine and data folder per test, and one set of stand-in servers per run,
// reached the way the program reaches them (the HTTP proxy setting points the code's own URLs at 127.0.0.1).
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Servers;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    static StandInServers servers;
    protected readonly string DataDir;

    public static StandInServers Servers
    {
        get
        {
            if (servers == null)
            {
                servers = StandInServers.Start(0, 0, Path.Combine(AppContext.BaseDirectory, "cdn"), 0.5);
                HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + servers.HttpPort);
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
}
