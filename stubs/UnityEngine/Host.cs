// Stand-in for the Unity player loop and its services: EngineHost (stand-in only), Time, Input, Event, Screen, Application,
// Debug, PlayerPrefs, SystemInfo, Ping and SceneManagement.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // The host's handle on the engine (stand-in only): frames, application messages, reset between tests.
    public static class EngineHost
    {
        public static float FrameTime { get; set; } = 1f / 30f;
        static float fixedAcc;

        public static void Step()
        {
            Time.frameCount++;
            // Time advances by the fixed FrameTime each Step, however long the Step really takes,
            // unlike Unity, where deltaTime is the measured time of the frame.
            Time.m_delta = FrameTime * Time.timeScale;
            Time.time += Time.m_delta;
            SceneManagement.SceneManager.CompleteLoads();
            foreach (var mb in World.Live()) if (!mb.started) { mb.started = true; Messages.Send(mb, "Start"); }
            fixedAcc += Time.m_delta;
            // No catch-up cap applies: a long FrameTime runs as many FixedUpdate calls as fit,
            // while Unity limits one frame's time with Time.maximumDeltaTime.
            while (fixedAcc >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0)
            {
                fixedAcc -= Time.fixedDeltaTime; Time.fixedTime += Time.fixedDeltaTime; Time.inFixed = true;
                foreach (var mb in World.Live()) if (mb.started) Messages.Send(mb, "FixedUpdate");
                Time.inFixed = false;
            }
            foreach (var mb in World.Live()) if (mb.started) Messages.Send(mb, "Update");
            Coroutines.TickTimers();
            Coroutines.Tick(false);
            // Triggers are checked once per frame after Update and the coroutines, whereas Unity
            // handles them in the physics step alongside FixedUpdate.
            Physics.CheckTriggers();
            foreach (var mb in World.Live()) if (mb.started) Messages.Send(mb, "LateUpdate");
            // One event is built per frame and OnGUI runs once with it. Unity instead calls OnGUI
            // for each event, with at least Layout and Repaint every frame, and its Event.current
            // is meaningful only inside OnGUI.
            Event.current = Input.MakeGuiEvent();
            foreach (var mb in World.Live()) Messages.Send(mb, "OnGUI");
            Coroutines.Tick(true);
            World.FlushDestroys();
            Input.EndFrame();
        }
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-5f; t += FrameTime) Step();
        }
        public static bool RunUntil(Func<bool> done, float realSeconds)
        {
            var sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.Elapsed.TotalSeconds >= realSeconds) return done();
                Step();
                Thread.Sleep(2);
            }
            return true;
        }
        static void SendAll(string message, object[] args)
        {
            foreach (var mb in World.behaviours.ToArray()) if (!mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Send(mb, message, args);
        }
        public static void SendApplicationFocus(bool focus) { SendAll("OnApplicationFocus", new object[] { focus }); }
        public static void SendApplicationPause(bool pause) { SendAll("OnApplicationPause", new object[] { pause }); }
        public static void SendApplicationQuit() { SendAll("OnApplicationQuit", null); }

        public static void Reset()
        {
            // Again while OnDestroy made new objects (e.g. a singleton's Instance), so none outlives the reset.
            for (int pass = 0; pass < 5 && World.objects.Count > 0; pass++)
                foreach (var go in World.objects.ToArray()) if (go.transform.m_parent == null) World.DestroyNow(go);
            World.objects.Clear(); World.behaviours.Clear(); World.pendingDestroy.Clear();
            World.activeScene = "Launcher";
            Coroutines.all.Clear(); Coroutines.timers.Clear();
            SceneManagement.SceneManager.pending.Clear();
            Physics.ResetState();
            FrameTime = 1f / 30f; fixedAcc = 0;
            Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset(); PlayerPrefs.cache = null;
            Event.current = null;
            lock (AndroidJavaObject.answers) AndroidJavaObject.answers.Clear();
            EventSystems.EventSystem.current = null;
        }
    }

    public static class Time
    {
        internal static float m_delta;
        internal static bool inFixed;
        static Stopwatch clock = Stopwatch.StartNew();
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : m_delta; } }
        public static float time { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Time.Reset restarts this clock, so the value counts from the last EngineHost.Reset,
        /// unlike Unity, where it counts from application start.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        internal static void Reset()
        {
            m_delta = 0; inFixed = false; time = 0; fixedTime = 0;
            fixedDeltaTime = 0.02f; timeScale = 1; frameCount = 0; clock.Restart();
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Touch[] m_touches = new Touch[0];
        static bool[] buttons = new bool[3], prevButtons = new bool[3];
        static Vector3 prevMouse;
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get { return (Touch[])m_touches.Clone(); } }
        public static int touchCount { get { return m_touches.Length; } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= m_touches.Length) throw new ArgumentException("Index out of bounds.");
            return m_touches[index];
        }
        /// <summary>
        /// An axis never set gives 0 here, unlike Unity, which throws an ArgumentException for an
        /// axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out var v) ? v : 0f; }

        // Stand-in only: what the device reports. Values stay until set again. As on a device, the mouse position follows the first touch.
        public static void SetTouches(params Touch[] touches)
        {
            m_touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
            if (m_touches.Length > 0) mousePosition = m_touches[0].position;
        }
        public static void SetMouseButton(int button, bool down) { buttons[button] = down; }
        public static void SetAxis(string name, float value) { axes[name] = value; }

        internal static Event MakeGuiEvent()
        {
            var e = new Event { mousePosition = new Vector2(mousePosition.x, Screen.height - mousePosition.y), type = EventType.Repaint };
            for (int b = 0; b < 3; b++)
            {
                if (buttons[b] == prevButtons[b]) continue;
                e.type = buttons[b] ? EventType.MouseDown : EventType.MouseUp; e.button = b;
                return e;
            }
            for (int b = 0; b < 3; b++)
                if (buttons[b] && mousePosition != prevMouse)
                {
                    e.type = EventType.MouseDrag; e.button = b;
                    e.delta = new Vector2(mousePosition.x - prevMouse.x, prevMouse.y - mousePosition.y);
                    return e;
                }
            return e;
        }
        internal static void EndFrame() { Array.Copy(buttons, prevButtons, 3); prevMouse = mousePosition; }
        internal static void Reset()
        {
            m_touches = new Touch[0]; buttons = new bool[3]; prevButtons = new bool[3]; axes.Clear();
            mousePosition = prevMouse = Vector3.zero;
        }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, Repaint = 7 }
    public sealed class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }
    public static class Screen
    {
        public static int width { get; set; } = 1136;
        public static int height { get; set; } = 640;
        /// <summary>
        /// Unity's currentResolution is the display's resolution; this stub gives the window size.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
        /// <summary>
        /// The size changes at once and the fullscreen flag is ignored, whereas Unity applies the
        /// switch when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
        internal static void Reset() { width = 1136; height = 640; }
    }

    public enum SystemLanguage
    {
        Arabic = 1, English = 10
    }
    public enum NetworkReachability { ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    enum LogType { Error, Warning, Log, Exception }

    public static class Application
    {
        static string m_persistent;
        static string DefaultData
        {
            get
            {
                var d = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return Path.Combine(string.IsNullOrEmpty(d) ? AppContext.BaseDirectory : d, "GameClient");
            }
        }
        public static string persistentDataPath
        {
            get { var p = m_persistent ?? DefaultData; Directory.CreateDirectory(p); return p; }
            set { m_persistent = value; PlayerPrefs.cache = null; }
        }
        public static string version { get; set; } = "1.0.0";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// This value is only stored: EngineHost.Step takes its pace from FrameTime, unlike Unity,
        /// which limits the frame rate with it.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This only logs the URL; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        internal static void Reset()
        {
            m_persistent = null; version = "1.0.0"; systemLanguage = SystemLanguage.English; targetFrameRate = -1;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    // Logs go to stdout (Log) or stderr (warnings, errors, exceptions); callable from any thread.
    public static class Debug
    {
        static readonly object gate = new object();
        static void Write(LogType type, string msg)
        {
            lock (gate)
            {
                if (type == LogType.Log) Console.Out.WriteLine(msg);
                else Console.Error.WriteLine((type == LogType.Warning ? "Warning: " : "Error: ") + msg);
            }
        }
        static string S(object o) { return o == null ? "Null" : o.ToString(); }
        public static void Log(object message) { Write(LogType.Log, S(message)); }
        public static void LogWarning(object message) { Write(LogType.Warning, S(message)); }
        public static void LogError(object message) { Write(LogType.Error, S(message)); }
        public static void LogException(System.Exception exception) { Write(LogType.Exception, S(exception)); }
    }

    // Kept in <persistentDataPath>/PlayerPrefs.txt, one "type<TAB>key<TAB>value" line per key, written on every change.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, KeyValuePair<char, string>> cache;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        static string Esc(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unesc(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 >= s.Length) { b.Append(s[i]); continue; }
                char c = s[++i]; b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return b.ToString();
        }
        static Dictionary<string, KeyValuePair<char, string>> Data
        {
            get
            {
                lock (typeof(PlayerPrefs))
                {
                    if (cache != null) return cache;
                    cache = new Dictionary<string, KeyValuePair<char, string>>();
                    if (File.Exists(FilePath))
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            var p = line.Split('\t');
                            if (p.Length == 3 && p[0].Length == 1) cache[Unesc(p[1])] = new KeyValuePair<char, string>(p[0][0], Unesc(p[2]));
                        }
                    return cache;
                }
            }
        }
        static void Set(string key, char type, string value) { lock (typeof(PlayerPrefs)) { Data[key] = new KeyValuePair<char, string>(type, value); Save(); } }
        static string Get(string key, char type) { lock (typeof(PlayerPrefs)) return Data.TryGetValue(key, out var v) && v.Key == type ? v.Value : null; }
        public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { var s = Get(key, 'i'); return s == null ? defaultValue : int.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
        public static void Save()
        {
            lock (typeof(PlayerPrefs))
                File.WriteAllLines(FilePath, Data.Select(kv => kv.Value.Key + "\t" + Esc(kv.Key) + "\t" + Esc(kv.Value.Value)));
        }
    }

    public static class SystemInfo
    {
        // Stable per machine: an MD5 of the machine name.
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName)).Select(b => b.ToString("x2")));
            }
        }
    }

    // ICMP echo in the background; time stays -1 until a reply came (an unreachable host never finishes, as in Unity).
    public sealed class Ping
    {
        volatile bool m_done;
        volatile int m_time = -1;
        public string ip { get; private set; }
        public Ping(string address)
        {
            ip = address;
            Task.Run(() =>
            {
                try
                {
                    using (var p = new System.Net.NetworkInformation.Ping())
                    {
                        var r = p.Send(address, 5000);
                        if (r.Status == System.Net.NetworkInformation.IPStatus.Success) { m_time = (int)r.RoundtripTime; m_done = true; }
                    }
                }
                catch (System.Exception) { }
            });
        }
        public bool isDone { get { return m_done; } }
        public int time { get { return m_done ? m_time : -1; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_name;
        public string name { get { return m_name; } }
    }
    // Scenes are content and not written: loading one destroys the roots not kept by DontDestroyOnLoad and names the active scene.
    public static class SceneManager
    {
        internal static List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>>();
        public static Scene GetActiveScene() { return new Scene { m_name = UnityEngine.World.activeScene }; }
        /// <summary>
        /// Roots are destroyed and the active scene is renamed within this call, while Unity
        /// finishes a LoadScene on the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            foreach (var go in UnityEngine.World.objects.ToArray())
                if (go.transform.parent == null && !go.dontDestroy) Object.Destroy(go);
            UnityEngine.World.activeScene = sceneName;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }
        // At the start of the next frame: the load finishes.
        internal static void CompleteLoads()
        {
            foreach (var kv in pending.ToArray())
            {
                var op = kv.Value;
                pending.Remove(kv);
                LoadScene(kv.Key);
                op.Complete();
            }
        }
    }
}
