// The host's part of the Launcher scene, as the Unity player runs it: the scene's one object holding Launcher,
// frames at 30 per second until the Lua machine has started or a time limit, then OnApplicationQuit.
// The device's Java side answers getBundleVersion with the app's bundle info: app id, channel, store link, update link,
// client version (Application.version) and check version, joined by "==".
// Prints what the screen would show: each UI Text and the loading bar whenever they change.
// Usage: Example [seconds, default 120]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        double limit = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : 120;
        Dictionary<UnityEngine.Object, string> shown = new Dictionary<UnityEngine.Object, string>();
        AndroidJavaObject.SetAnswer("getBundleVersion", string.Join("==", "com.game.example", "googleplay",
            "https://play.game.example/store", "https://download.game.example/update", Application.version, Application.version));
        new GameObject("Launcher", typeof(Launcher));
        // Launcher.Awake has made AppEngine already, so Instance does not create a second one.
        AppEngine engine = CSingletonMonoBehaviour<AppEngine>.Instance;
        Stopwatch clock = Stopwatch.StartNew();
        long frame = 0;
        while (true)
        {
            EngineHost.Step();
            foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
                Show(shown, t, "Text " + t.name + ": " + t.text);
            foreach (Slider s in UnityEngine.Object.FindObjectsOfType<Slider>())
                Show(shown, s, "Loading bar " + s.name + ": " + s.value.ToString("0.#", CultureInfo.InvariantCulture));
            if (engine.m_hasInit || clock.Elapsed.TotalSeconds >= limit) break;
            int wait = (int)(++frame * 1000 / 30 - clock.ElapsedMilliseconds);
            if (wait > 0) Thread.Sleep(wait);
        }
        EngineHost.SendApplicationQuit();
        Console.WriteLine(engine.m_hasInit ? "Lua machine started after {0:0.0} s" : "Time limit reached after {0:0.0} s", clock.Elapsed.TotalSeconds);
        return engine.m_hasInit ? 0 : 1;
    }

    static void Show(Dictionary<UnityEngine.Object, string> shown, UnityEngine.Object o, string line)
    {
        string last;
        if (!shown.TryGetValue(o, out last) || last != line)
        {
            shown[o] = line;
            Console.WriteLine("[screen] " + line);
        }
    }
}
