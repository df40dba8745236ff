// C# helpers for Lua and the launcher: language, settings, sizes, logging.
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;

public static class CSharpUtils
{
    const string QualityKey = "GameQualitySetting";

    public static SystemLanguage GetDeviceSysLanguage()
    {
        return Application.systemLanguage;
    }

    /// <summary>
    /// The LauncherXML node for the device language; languages the game does not hold fall back
    /// to English.
    /// </summary>
    public static string GetSysLanguage()
    {
        string lang = Application.systemLanguage.ToString();
        return Enum.IsDefined(typeof(Language), lang) ? lang : Language.English.ToString();
    }

    public static void SetDefaultSetting()
    {
        if (UserDefault.getInstance().getIntegerForKey(QualityKey, -1) == -1)
        {
            UserDefault.getInstance().setIntegerForKey(QualityKey, (int)GameQualitySetting.High);
        }
    }

    public static GameQualitySetting GetQualitySetting()
    {
        return (GameQualitySetting)UserDefault.getInstance().getIntegerForKey(QualityKey, (int)GameQualitySetting.High);
    }

    /// <summary>
    /// Resolves "host" or "host:port" to an address, preferring IPv4; "" when it cannot.
    /// </summary>
    public static string GetUrlIP(string url)
    {
        try
        {
            string host = url.Split(':')[0];
            IPAddress[] addresses = Dns.GetHostAddresses(host);
            foreach (IPAddress ip in addresses)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            return addresses.Length > 0 ? addresses[0].ToString() : string.Empty;
        }
        catch (Exception e)
        {
            Debug.LogWarning("GetUrlIP " + url + " failed: " + e.Message);
            return string.Empty;
        }
    }

    /// <summary>
    /// 512 gives "512B", 1536 gives "1.5KB", 2097152 gives "2.0MB".
    /// </summary>
    public static string NetByteSize(int size)
    {
        if (size < 1024)
        {
            return size + "B";
        }
        if (size < 1024 * 1024)
        {
            return (size / 1024f).ToString("F1", CultureInfo.InvariantCulture) + "KB";
        }
        return (size / (1024f * 1024f)).ToString("F1", CultureInfo.InvariantCulture) + "MB";
    }

    public static void openURL(string url)
    {
        Application.OpenURL(url);
    }

    public static string GetStartGroupName()
    {
        return "start";
    }

    public static string GetAddGroupName()
    {
        return "add";
    }

    public static string GetDefaultGroupName()
    {
        return "default";
    }

    public static void LogWarning(string msg)
    {
        Debug.LogWarning(msg);
    }

    public static void LogError(string msg)
    {
        Debug.LogError(msg);
    }

    /// <summary>
    /// Sets the text; Arabic reads right to left, so a left-aligned text is turned to the right.
    /// </summary>
    public static void SetArabicUIText(Text text, string content, Language lang = Language.Arabic)
    {
        text.text = content;
        if (lang != Language.Arabic)
        {
            return;
        }
        switch (text.alignment)
        {
            case TextAnchor.UpperLeft:
                text.alignment = TextAnchor.UpperRight;
                break;
            case TextAnchor.MiddleLeft:
                text.alignment = TextAnchor.MiddleRight;
                break;
            case TextAnchor.LowerLeft:
                text.alignment = TextAnchor.LowerRight;
                break;
        }
    }

    public static bool EqualApproximately(Vector3 a, Vector3 b, float epsilon)
    {
        return Vector3.Distance(a, b) < epsilon;
    }
}
