// Issue #5: account login and bind through SDKInterface as Lua calls it, SDK calls, Helpshift, app lifecycle, debug config window.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SLua;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each case brings the launcher up through Up, drives SDKInterface with Lua strings, and checks
/// the outcome in one of three places: Lua globals read back with G, the strings recorded in
/// AndroidJavaObject.Calls, or the URLs a local UserCenter received.
/// </summary>
public class AccountTests : GameTest
{
    UserCenter center;

    /// <summary>
    /// The fake user center's listener, if a case made one, is stopped before Proxy and the base
    /// teardown run.
    /// </summary>
    public override void Dispose()
    {
        if (center != null) center.Dispose();
        Proxy(Servers.HttpPort);
        base.Dispose();
    }

    /// <summary>The launcher is up: the real chain until the Lua machine has started (full), or only its Awake
    /// (AppEngine.InitEngine) with the Lua binders run, as LuaSvr.init does before Launcher.lua.</summary>
    static void Up(bool full = false)
    {
        Launcher l = new GameObject("Launcher").AddComponent<Launcher>();
        AppEngine engine = CSingletonMonoBehaviour<AppEngine>.Instance;
        // Servers is read only for its getter's effect. The wait then lasts until AppEngine
        // reports m_hasInit, with a limit of 30 passed to Until.
        if (full) { var s = Servers; Until(() => engine.m_hasInit, 30); }
        else { l.enabled = false; engine.GetLuaSvr().init(null, () => { }, LuaSvrFlag.LSF_BASIC); }
        // The list is cleared under the same lock Called takes, so calls made during startup never
        // satisfy a later Called check.
        lock (AndroidJavaObject.Calls) AndroidJavaObject.Calls.Clear();
        Lua("sdk = SDKInterface.Instance");
    }

    static string Uid { get { return SDKInterface.Instance.GetUniqueIdentifier(); } }
    /// <summary>
    /// The match is exact, so the argument text in each expected string must match the recorded
    /// string character for character.
    /// </summary>
    static bool Called(string call) { lock (AndroidJavaObject.Calls) return AndroidJavaObject.Calls.Contains(call); }

    /// <summary>A user center reached through http_proxy that records each URL and answers answer(n) to the n-th.</summary>
    sealed class UserCenter : IDisposable
    {
        readonly TcpListener listener = ProxyListener();
        readonly Func<int, string> answer;
        readonly List<string> urls = new List<string>();
        public UserCenter(Func<int, string> answer)
        {
            this.answer = answer;
            // Serving starts on a background task, and the constructor returns before any request
            // arrives.
            Task.Run(Serve);
        }
        public string[] Urls { get { lock (urls) return urls.ToArray(); } }
        async Task Serve()
        {
            try
            {
                while (true)
                    using (TcpClient c = await listener.AcceptTcpClientAsync())
                    {
                        NetworkStream s = c.GetStream();
                        StreamReader r = new StreamReader(s);
                        // The request line has the form "GET <url> HTTP/1.1", so the second
                        // space-separated token is the URL.
                        string url = r.ReadLine().Split(' ')[1];
                        // Header lines are read and discarded up to the blank line; no request
                        // body is read.
                        while (r.ReadLine() is string h && h != "") { }
                        int n;
                        // n is the 1-based position of this request. For example, a second request
                        // gets answer(2).
                        lock (urls) { urls.Add(url); n = urls.Count; }
                        byte[] body = Encoding.UTF8.GetBytes(answer(n));
                        // Connection: close and the using block end each exchange, so every retry
                        // arrives as a new connection.
                        s.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
                        s.Write(body);
                    }
            }
            catch (Exception) { } // stopped
        }
        public void Dispose() { listener.Stop(); }
    }

    [Fact]
    public void GuestLoginFromLauncherGetsTheDevicesId()
    {
        Up(full: true);
        Lua("sdk:LoginCheck(function(id) got = id end)");
        Until(() => G("got") != null);
        string direct;
        using (HttpClient h = new HttpClient())
            direct = h.GetStringAsync("http://usercenter.game.example:18080/GetGarbedorUserID_DW.php?platformid=&adid=" + Uid + "&plattype=").Result;
        Assert.Equal(direct, G("got"));
        // A second LoginCheck must yield the same id.
        Lua("got = nil; sdk:LoginCheck(function(id) got = id end)");
        Until(() => G("got") != null);
        Assert.Equal(direct, G("got"));
    }

    [Fact]
    public void GuestLoginRetriesAnEmptyAnswer()
    {
        Up();
        // The first request gets an empty body and the later ones get "4242", so a result of 4242
        // after exactly two requests shows a single retry.
        center = new UserCenter(n => n == 1 ? "" : "4242");
        Lua("sdk:LoginCheck(function(id) got = id end)");
        Until(() => G("got") != null);
        Assert.Equal("4242", G("got"));
        Assert.Equal(2, center.Urls.Length);
        Assert.All(center.Urls, u => Assert.Equal("http://usercenter.game.example:18080/GetGarbedorUserID_DW.php?platformid=&adid=" + Uid + "&plattype=", u));
    }

    [Fact]
    public void GoogleLoginIsRefusedAndFallsBackToGuest()
    {
        Up();
        center = new UserCenter(n => "777");
        Lua("sdk:SetLoginType(10001); sdk:LoginCheck(function(id) got = id end)");
        Until(() => G("got") != null);
        Assert.Equal("777", G("got"));
        // The Google login type 10001 ends up as 10000 after the login, and the single request
        // carries no platform id, the same as a guest login.
        Assert.Equal(10000, SDKInterface.Instance.GetLoginType());
        Assert.EndsWith("?platformid=&adid=" + Uid + "&plattype=", center.Urls.Single());
        Lua("sdk:RequstGoogleLogin(function(ok, acc) gok = ok; gacc = acc end)");
        // These are read with no wait, so RequstGoogleLogin has called back with false and an
        // empty account before Lua returns.
        Assert.Equal(false, G("gok"));
        Assert.Equal("", G("gacc"));
    }

    [Fact]
    public void GoogleLoginAfterTheGpgsCheckStillLogsIn()
    {
        Up();
        // Each answer names its request number, so the id received shows which request produced
        // it.
        center = new UserCenter(n => "id" + n);
        Lua("sdk:LoginUDID(function(id) got = id end)");
        Until(() => G("got") != null);
        Lua("sdk:CheckGPGS()"); // no Google sign-in answer yet: a guest login
        Until(() => "id2".Equals(G("got")));
        Lua("sdk:SetLoginType(10001); sdk:LoginCheck(function(id) got = id end)");
        Until(() => "id3".Equals(G("got")), 5);
    }

    [Theory]
    [InlineData(10001, "0")]
    [InlineData(10002, "1")]
    [InlineData(10003, "0")]
    public void ThirdLoginAndBindSendThePlatformAndItsType(int type, string plattype)
    {
        Up();
        center = new UserCenter(n => "id" + n);
        // 'p_7|bob' is split into a platform id and an account, and only p_7 appears in the login
        // URL.
        Lua("sdk:SetLoginType(" + type + "); sdk:SetThirdSDKIDInfo('p_7|bob'); sdk:LoginThird(function(id) got = id end)");
        Until(() => G("got") != null);
        Lua("sdk:RequestBindID(function(r) bound = r end, " + type + ", '555', 'p_8')");
        Until(() => G("bound") != null);
        Assert.Equal(new[] { "id1", "id2" }, new[] { G("got"), G("bound") });
        const string host = "http://usercenter.game.example:18080/";
        Assert.Equal(host + "GetGarbedorUserID_DW.php?platformid=p_7&adid=" + Uid + "&plattype=" + plattype, center.Urls[0]);
        Assert.Equal(host + "BindGarbedorUserID_DW.php?platformid=p_8&ileadid=555&plattype=" + plattype, center.Urls[1]);
    }

    [Fact]
    public void BindRetriesAnEmptyAnswerAtMostFiveTimes()
    {
        Up();
        center = new UserCenter(n => "");
        Lua("sdk:RequestBindID(function(r) bound = r end, 10002, '555', 'p8')");
        // Six requests means the first plus five retries. Waiting until no ClientAsyncHttp is
        // left, then 0.5 more, shows no seventh request follows and the callback never runs.
        Until(() => center.Urls.Length == 6 && UnityEngine.Object.FindObjectsOfType<ClientAsyncHttp>().Length == 0);
        EngineHost.Run(0.5f);
        Assert.Equal(6, center.Urls.Length);
        Assert.Null(G("bound"));
    }

    [Fact]
    public void AccountStoreKeepsIdsTypesAndVersion()
    {
        Up();
        SDKInterface sdk = SDKInterface.Instance;
        sdk.SaveUserId("gp1", "7");
        // An empty key is stored and read back like any other.
        sdk.SaveUserId("", "8");
        sdk.SetLoginType(10003);
        sdk.SetThirdSDKIDInfo("tw9|bob");
        Assert.Equal(new object[] { "7", "8", 10003, "tw9", "bob" },
            new object[] { sdk.GetUserId("gp1"), sdk.GetUserId(""), sdk.GetLoginType(), sdk.GetThirdSDKID(), sdk.GetThirdSDKAccount() });
        Assert.Equal("", sdk.GetClientVersion()); // the device answers no six-part string
        Assert.True(Called("getBundleVersion()"));
        // SDKInterfaceDefault answers fixed values, unlike the device-backed instance used above.
        SDKInterface def = new GameObject("Default").AddComponent<SDKInterfaceDefault>();
        Assert.Equal(new[] { "902", "happy_developer_ios", "1.1.2.0", "http://pre.update.example/TiTanGenesis_pre" },
            new[] { def.GetAppID(), def.GetChannelID(), def.GetClientVersion(), def.GetUpdLink() });
        Assert.StartsWith("https://itunes.apple.com/", def.GetStoreLink());
        Assert.EndsWith("/checkVersion.php?plat=ios", def.GetCheckVersion());
    }

    [Fact]
    public void FacebookCancelledLoginEndsQuietly()
    {
        Up();
        // done is set in the same chunk after the request, so its being true shows the request
        // returned without raising.
        Lua("sdk:RequestFacebookID(function(s) fb = s end); done = true");
        EngineHost.Run(0.5f);
        Assert.True(Facebook.Unity.FB.IsInitialized);
        Assert.Equal(true, G("done"));
        Assert.Null(G("fb"));
    }

    [Fact]
    public void PayStaysUnpaidAndNotificationsReachTheDevice()
    {
        Up();
        Lua("sdk:Init(function(i) info = i end, function(v) granted = v end)");
        Lua("sdk:Pay('gem1', 3, 77, 'http://pay.example/v')");
        EngineHost.Run(0.5f);
        // Pay becomes a purchase call carrying the product, URL, the two numbers and the device
        // id, in that order.
        Assert.True(Called("purchase(gem1, http://pay.example/v, 3, 77, " + Uid + ")"));
        Lua("sdk:RegisterForNotifications(function(t) tok = t end); sdk:RemoteNotificationTokenCallback('tok5')");
        Assert.Equal("tok5", G("tok"));
        // The push token reaches both the Lua callback and Adjust.
        Assert.Equal("tok5", com.adjust.sdk.Adjust.DeviceToken);
        Lua("sdk:NotificationMessage('hi', 60, true); sdk:CleanNotification()");
        Assert.True(Called("addPush(hi, 60, True)") && Called("removePush()"));
    }

    [Fact]
    public void HelpshiftLogsInOncePassesOptionsAndLogsOutOnQuit()
    {
        Up();
        Helpshift.HelpshiftSdk hs = Helpshift.HelpshiftSdk.getInstance();
        int before = hs.Calls.Count;
        // Two logins leave one "login" call and the first identifier, which is the device id, a
        // dash and the first player id.
        Lua("e = AppEngine.LuaInstance(); e:LoginHelpshift('p9'); e:LoginHelpshift('p10')");
        Assert.Equal(Uid + "-p9", hs.LoggedInUser.identifier);
        // The option string alternates keys and values around "=", so 'a=1=b=2' becomes a→1 and
        // b→2. An empty string gives null options.
        Lua("e:ShowFAQs('a=1=b=2')");
        Assert.Equal(new Dictionary<string, object> { { "a", "1" }, { "b", "2" } }, hs.LastOptions);
        Lua("e:ShowConversation('a=1=b=2')");
        Assert.Equal(new Dictionary<string, object> { { "a", "1" }, { "b", "2" } }, hs.LastOptions);
        Lua("e:ShowFAQs('')");
        Assert.Null(hs.LastOptions);
        EngineHost.SendApplicationQuit();
        // Skipping the calls counted before leaves only those made here, ending with the logout
        // that quitting triggers.
        Assert.Equal(new[] { "login", "showFAQs", "showConversation", "showFAQs", "logout" }, hs.Calls.Skip(before));
    }

    [Fact]
    public void FocusChangesCallTheLuaForegroundAndBackground()
    {
        UserDefault.getInstance().setStringForKey("IPConvertKey", "127.0.0.1"); // answers the launcher's ping at once, not after 30 s
        Up(full: true);
        Lua("__G__ENTER__BACKGROUND__ = function() bg = true end; __G__ENTER__FOREGROUND__ = function() fg = true end");
        // Losing focus runs only the background handler.
        EngineHost.SendApplicationFocus(false);
        Assert.Equal(true, G("bg"));
        Assert.Null(G("fg"));
        EngineHost.SendApplicationFocus(true);
        Assert.Equal(true, G("fg"));
        // Regaining focus also clears pending pushes.
        Assert.True(Called("removePush()"));
        Screen.SetResolution(1920, 1080, true);
        EngineHost.SendApplicationPause(false);   // back from pause: the resolution is set again, to 720p
        Assert.Equal((1281, 720), (Screen.width, Screen.height));
    }

    [Fact]
    public void ConfigWindowStepsValuesAndOkSaves()
    {
        UserDefault.getInstance().setStringForKey("IPConvertKey", "127.0.0.1");
        Up(full: true);   // the launcher's UI root is up
        Lua("AppEngine.LuaInstance():ShowTestConfigWindow(function() closed = true end)");
        // The window is created under the launcher's UI root.
        Assert.NotNull(GameObject.Find("UIROOTSYSTEM/TestConfigWindow"));
        GameObject w = GameObject.Find("TestConfigWindow");
        Text server = GameObject.Find("TestConfigWindow/lab_ServerType").GetComponent<Text>();
        Assert.Equal(5, w.GetComponentsInChildren<Text>().Count(t => t.name.StartsWith("lab_")));
        Assert.Equal("ServerType: Online_NA (42)", server.text);
        Button step = GameObject.Find("TestConfigWindow/btn_ServerType").GetComponent<Button>();
        var seen = new List<string>();
        // Each click steps the server type to the next value, wrapping around: 42 goes to 0, then
        // 1, then back to 42.
        for (int i = 0; i < 3; i++) { step.onClick.Invoke(); seen.Add(server.text); }
        Assert.Equal(new[] { "ServerType: Local (0)", "ServerType: Online_Test (1)", "ServerType: Online_NA (42)" }, seen);
        GameObject.Find("TestConfigWindow/btn_Guide").GetComponent<Button>().onClick.Invoke();
        GameObject.Find("TestConfigWindow/btn_ok").GetComponent<Button>().onClick.Invoke();
        // One frame lets the OK handler close the window and call the Lua callback; the settings
        // are saved joined with "=".
        EngineHost.Step();
        Assert.Equal(true, G("closed"));
        Assert.Equal("42=1=1=0=1", UserDefault.getInstance().getStringForKey("ConfigSetting"));
        Assert.Null(GameObject.Find("TestConfigWindow"));
        AppEngine.SaveConfig(AppEngine.ConfigIndex.Guide, 0); // the config is static: leave it as found
    }
}
