// Issue #3: the launcher's start chain as the Launcher scene runs it: tips, resource check and download, prompts,
// versions, then the Lua machine, against the stand-in CDN (or a test's own copy of it) reached through the proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LauncherTests : GameTest
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter stdout = Console.Out, stderr = Console.Error;
    StandInServers cdn;
    TcpListener mute;
    readonly List<TcpClient> held = new List<TcpClient>();

    public LauncherTests()
    {
        // ResmgrNative is one static object: drop the download queue a former test may have left.
        ResmgrNative.Instance.Stop();
        ResmgrNative.Instance.taskState.Clear();
        Console.SetOut(log);
        Console.SetError(log);
        // Login server 42's user-center name does not resolve here, so IPConvert pings the stored IP (30 s without answer).
        UserDefault.getInstance().setStringForKey("IPConvertKey", "127.0.0.1");
    }

    public override void Dispose()
    {
        Console.SetOut(stdout);
        Console.SetError(stderr);
        if (cdn != null) cdn.Stop();
        if (mute != null) mute.Stop();
        held.ForEach(c => c.Close());
        Proxy(Servers.HttpPort);
        base.Dispose();
        try { Directory.Delete(DataDir + "-cdn", true); } catch (IOException) { }
    }

    static AppEngine Engine { get { return CSingletonMonoBehaviour<AppEngine>.Instance; } }
    static DownloadManager Downloads { get { return CSingletonMonoBehaviour<DownloadManager>.Instance; } }
    string Log { get { lock (log) return log.ToString(); } }
    string Res(string path) { return Path.Combine(DataDir, "res", path); }

    static T Ui<T>(string name) where T : Component
    {
        GameObject root = GameObject.Find("UIROOT");
        return root == null ? null : root.GetComponentsInChildren<T>(true).LastOrDefault(c => c.name == name);
    }

    static string Text(string name) { Text t = Ui<Text>(name); return t == null ? null : t.text; }
    static float Bar { get { Slider s = Ui<Slider>("slider"); return s == null ? 0 : s.value; } }

    /// <summary>The Launcher scene's start, as the player does it; wait: until the Lua machine has started.</summary>
    void Start(bool wait = true)
    {
        if (cdn == null && mute == null) { var s = Servers; }
        new GameObject("Launcher", typeof(Launcher));
        if (wait) Until(() => Engine.m_hasInit, 30);
    }

    /// <summary>The program quits and is started again on the same device.</summary>
    void Restart()
    {
        EngineHost.SendApplicationQuit();
        EngineHost.Reset();
        Application.persistentDataPath = DataDir;
        Start();
    }

    /// <summary>A copy of the sample CDN, changed by edit(folder), served by own stand-in servers through the proxy.</summary>
    string Cdn(Action<string> edit = null)
    {
        string dir = Path.Combine(DataDir + "-cdn", "cdn", "android"), src = Path.Combine(AppContext.BaseDirectory, "cdn", "android");
        foreach (string f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(dir, Path.GetRelativePath(src, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        if (edit != null) edit(dir);
        cdn = StandInServers.Start(0, 0, Path.GetDirectoryName(dir));
        Proxy(cdn.HttpPort);
        return dir;
    }

    /// <summary>Adds files of 4 KB in the group, named prefix0, prefix1, ...</summary>
    static Action<string> Files(string group, string prefix, int count)
    {
        return dir =>
        {
            for (int i = 0; i < count; i++)
            {
                File.WriteAllBytes(Path.Combine(dir, prefix + i), new byte[4096]);
                File.AppendAllText(Path.Combine(dir, "ver.txt"), "\n" + group + " " + prefix + i + " 4096 h" + i);
            }
        };
    }

    static void Click() { Ui<Button>("btn_ok").onClick.Invoke(); }

    /// <summary>What the device's Java side answers getBundleVersion: app id, channel, store link, update link, client
    /// version, check version.</summary>
    static void BundleInfo(string client, string store)
    {
        AndroidJavaObject.SetAnswer("getBundleVersion", string.Join("==", "app", "channel", store, "https://upd.test", client, client));
    }

    [Theory]
    [InlineData(SystemLanguage.English, "Checking for resource updates...")]
    [InlineData(SystemLanguage.Arabic, "جارٍ التحقق من تحديثات الموارد...")]
    public void FirstStart_ShowsTipAndVersions_DownloadsStartGroups_RunsLauncherLua(SystemLanguage language, string tip)
    {
        Application.systemLanguage = language;
        BundleInfo("1.2.3", "https://store.test");
        Start(false);
        Until(() => Text("TipText") != null, 5);
        Assert.Equal(tip, Text("TipText"));
        Assert.Equal("Res:1", Text("ResVerText"));
        Assert.Equal("Client:1.2.3", Text("ClientVerText"));
        float moved = 0;
        Until(() => { moved = Math.Max(moved, Bar); return Engine.m_hasInit; }, 30);
        Assert.True(moved > 0);
        foreach (string f in new[] { "manifest", "lua", "shaders", "textures_common", "audio" })
            Assert.True(File.Exists(Res(f)), f);
        Assert.NotNull(Engine.transform.Find("AudioController(Clone)"));
        Assert.Contains("Launcher.lua: the Lua machine has started", Log);
        Until(() => Bar == 100, 5); // Launcher.lua's main: EndAllProgress
    }

    [Fact]
    public void NextStart_DownloadsNothing_ThenOnlyTheChangedFile()
    {
        string ver = Path.Combine(Cdn(), "ver.txt");
        Start();
        Restart();
        Assert.Empty(Downloads.DownList);
        File.WriteAllText(ver, File.ReadAllText(ver).Replace("1\n1.0.0", "2\n1.0.0").Replace("e6bb3977", "e6bb3978"));
        Restart();
        Assert.Equal(new[] { "lua" }, Downloads.DownList.Select(r => r.name));
        Assert.Equal("Res:2", Text("ResVerText"));
        Assert.Contains("start lua 328 e6bb3978", File.ReadAllText(Res("ver.txt")));
    }

    [Fact]
    public void LongDownload_UpdatesProgressAndSpeedTexts()
    {
        Cdn(dir => { Files("start", "f", 40)(dir); Files("add", "a", 10)(dir); }); // one file a frame at the least: over 1 s of frames
        Start(false);
        HashSet<string> seen = new HashSet<string>();
        Until(() => { seen.Add(Text("TipText") ?? ""); seen.Add(Text("DownloadSpeedText") ?? ""); return Engine.m_hasInit; }, 30);
        Assert.Contains(seen, t => Regex.IsMatch(t, @"^Downloading resources\.\.\. ([1-9]|[1-9]\d)%$"));
        Assert.Contains(seen, t => Regex.IsMatch(t, @"^[1-9][\d.]*K?B/s$"));
        Assert.True(File.Exists(Res("f39")));
        // A second download in the same run: its speeds count its own bytes only. It ends 0.5 s into a report interval.
        EngineHost.FrameTime = 1.5f; // a speed every frame
        seen.Clear();
        bool finished = false;
        Func<int> fetched = () => Downloads.DownList.Where(r => r.state == ResState.ResState_UseDownloaded).Sum(r => r.size);
        Downloads.CheckAddRes(new List<string> { "a0", "a1", "a2" }, () => finished = true);
        Until(() => { seen.Add(Text("DownloadSpeedText")); return fetched() > 0; }, 10);
        EngineHost.FrameTime = 0.5f;
        EngineHost.Run(0.5f); // one file a frame at the most: the third is still to come
        EngineHost.FrameTime = 0; // frames of no time from here
        Until(() => { seen.Add(Text("DownloadSpeedText")); return finished; }, 10);
        Assert.DoesNotContain(seen, t => t.StartsWith("-"));
        Assert.Contains(seen, t => Regex.IsMatch(t, @"^[1-9][\d.]*K?B/s$"));
        // A third: its first speed comes after 1 s of its own and is its own bytes over its own time.
        Downloads.CheckAddRes(Enumerable.Range(3, 7).Select(i => "a" + i).ToList(), () => { });
        Until(() => fetched() > 0, 10);
        Ui<Text>("DownloadSpeedText").text = "";
        EngineHost.FrameTime = 0.25f;
        EngineHost.Run(1);
        Assert.Equal("", Text("DownloadSpeedText"));
        EngineHost.Run(0.25f);
        Assert.Equal(CSharpUtils.NetByteSize((int)(fetched() / 1.25f)) + "/s", Text("DownloadSpeedText"));
    }

    [Theory]
    [InlineData(SystemLanguage.English, "A new version of the game is available. Please update it from the store to continue.", TextAnchor.UpperLeft)]
    [InlineData(SystemLanguage.Arabic, "يتوفر إصدار جديد من اللعبة. يرجى تحديثها من المتجر للمتابعة.", TextAnchor.UpperRight)]
    public void ClientBelowCdnMinimum_ForceUpdatePromptOpensStoreLink(SystemLanguage language, string tip, TextAnchor alignment)
    {
        Application.systemLanguage = language;
        Application.version = "0.9.0"; // the CDN's list asks 1.0.0
        BundleInfo("0.9.0", "https://store.test/game");
        Start(false);
        Until(() => Text("lab_desc") != null, 30);
        Assert.Equal(tip, Text("lab_desc"));
        Assert.Equal(alignment, Ui<Text>("lab_desc").alignment);
        Click();
        Assert.Contains("Application.OpenURL: https://store.test/game" + Environment.NewLine, Log);
        EngineHost.Run(2);
        Assert.False(Engine.m_hasInit);
        Assert.Null(Downloads.DownList);
    }

    [Theory]
    [InlineData(NetworkReachability.ReachableViaLocalAreaNetwork, "A resource update of 1.5KB is available. Download it now?")]
    [InlineData(NetworkReachability.ReachableViaCarrierDataNetwork, "A resource update of 1.5KB is available. You are not on WLAN; download it over mobile data?")]
    public void DownloadSize_PromptsWithSizeForNetwork_OkDownloads(NetworkReachability network, string tip)
    {
        Start();
        Application.internetReachability = network;
        File.Delete(Res("lua"));
        Engine.Launcher.DownloadSize(1536);
        Assert.Equal(tip, Text("lab_desc"));
        Assert.Equal("OK", Text("lab_ok"));
        Click();
        Until(() => File.Exists(Res("lua")), 10);
    }

    [Theory]
    [InlineData(NetworkReachability.ReachableViaLocalAreaNetwork, true)]
    [InlineData(NetworkReachability.ReachableViaCarrierDataNetwork, false)]
    public void AddGroup_DownloadedAfter180IdleSecondsOnWlanOnly(NetworkReachability network, bool fetched)
    {
        Cdn(Files("add", "a", 2));
        Start();
        Assert.False(File.Exists(Res("a0")));
        Application.internetReachability = network;
        EngineHost.FrameTime = 1;
        EngineHost.Run(170);
        Assert.Empty(ResmgrNative.Instance.taskState);
        EngineHost.Run(15);
        if (fetched) Until(() => File.Exists(Res("a0")) && File.Exists(Res("a1")), 10);
        else Assert.Empty(ResmgrNative.Instance.taskState);
        Assert.Equal(fetched, File.Exists(Res("a0")));
    }

    [Fact]
    public void CheckAddRes_FromLua_DownloadsOnlyNamedAddFiles_ThenCallsTheLuaFunction()
    {
        Cdn(Files("add", "a", 2));
        Start();
        Lua("finished = 0 DownloadManager.Instance:CheckAddRes({}, function() finished = finished + 1 end)");
        Assert.Equal(1.0, G("finished"));
        Lua("DownloadManager.Instance:CheckAddRes({'a1', 'lua'}, function() finished = finished + 1 end)" +
            " idle = NetCenter.ShareNetCenter():GetState() == 0 stdlib = type(io) == 'table' and os.getenv('PATH') ~= nil");
        Until(() => 2.0.Equals(G("finished")), 10);
        Assert.True(File.Exists(Res("a1")));
        Assert.False(File.Exists(Res("a0")));
        Assert.Equal(true, G("idle"));
        Assert.Equal(true, G("stdlib"));
    }

    [Theory]
    [InlineData("127.0.0.1", 5, "127.0.0.1")] // the stored IP answers: kept
    [InlineData("host.invalid", 6, "")]       // no answer in 30 s: dropped
    public void LoginServer42_UserCenterNameUnresolved_PingsStoredIpThenChecksResources(string stored, int status, string kept)
    {
        UserDefault.getInstance().setStringForKey("IPConvertKey", stored);
        Start(false);
        Until(() => Downloads.DownList != null, 30);
        List<EventRecordManager.DlogEvent> events = EventRecordManager.GetInstance().Events;
        Assert.Contains(events, e => e.id == 21027 && e.status == 1);
        Assert.Contains(events, e => e.id == 21026 && e.status == status);
        Assert.Contains(events, e => e.id == 10012);
        Assert.Equal(kept, UserDefault.getInstance().getStringForKey("IPConvertKey", "-"));
    }

    [Fact]
    public void FileMissingOnCdn_ReportsFileNotFound_LauncherStillFinishes()
    {
        Cdn(dir => File.AppendAllText(Path.Combine(dir, "ver.txt"), "\nstart ghost 10 h0"));
        Start();
        Assert.Contains("FileNotFound", Log);
        Assert.True(File.Exists(Res("lua")));
        Assert.DoesNotContain("ghost", File.ReadAllText(Res("ver.txt")));
    }

    [Fact]
    public void CdnNotAnswering_LauncherKeepsChecking()
    {
        mute = ProxyListener();
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient c = await mute.AcceptTcpClientAsync();
                lock (held) held.Add(c);
            }
        });
        Start(false);
        Until(() => { lock (held) return held.Count > 0; }, 30);
        Action waiting = () =>
        {
            EngineHost.Run(5);
            Assert.Equal("Checking for resource updates...", Text("TipText"));
            Assert.Null(Ui<Text>("lab_desc"));
            Assert.Null(Downloads.DownList);
            Assert.False(Engine.m_hasInit);
        };
        waiting();
        mute.Stop(); // then it hangs up and is gone: the check ends with an error that is not FORCE_UPDATE
        lock (held) held.ForEach(c => c.Close());
        Until(() => Log.Contains("检查热更资源报错"), 10);
        waiting();
        Proxy(Servers.HttpPort); // the CDN answers again: the check is made again and the start goes on
        Until(() => Engine.m_hasInit, 30);
    }
}
