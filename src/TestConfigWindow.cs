// The debug config window: server, login flow, charge, server list and guide settings.
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using SLua;

/// <summary>
/// One line per AppEngine.ConfigIndex with its description and a button that steps to the next
/// allowed value; OK saves the config, closes the window and calls the callback and the Lua function.
/// </summary>
public class TestConfigWindow
{
    /// <summary>
    /// Root object of the window: every row and the OK button hang under it, and AddButton parents
    /// to it, so it must be set before the first AddButton call.
    /// </summary>
    GameObject m_window;
    /// <summary>
    /// Label of each config index, filled once per row in ShowPackWindow; Refresh looks an index up
    /// here, so it only works for indexes that already have a row.
    /// </summary>
    Dictionary<AppEngine.ConfigIndex, Text> m_lines = new Dictionary<AppEngine.ConfigIndex, Text>();

    public void ShowPackWindow(GameObject parent, Action onDone, LuaFunction lua = null)
    {
        // Runs before the loop, so AppEngine's config is prepared before the first Refresh reads a
        // description or value.
        AppEngine.initDic();
        m_window = new GameObject("TestConfigWindow");
        // With no parent the window goes to the scene root.
        m_window.transform.SetParent(parent != null ? parent.transform : null, false);
        int row = 0;
        // Rows are 60 units apart, starting at y = 150: row 0 sits at 150 and row 3 at -30, with
        // the label at x = -100 and its step button at x = 250.
        foreach (AppEngine.ConfigIndex ci in Enum.GetValues(typeof(AppEngine.ConfigIndex)))
        {
            m_lines[ci] = AddText(m_window.transform, "lab_" + ci, string.Empty, new Vector3(-100, 150 - row * 60, 0));
            // The foreach variable is a fresh copy each pass, so each button's lambda steps its
            // own index.
            AddButton("btn_" + ci, ">", new Vector3(250, 150 - row * 60, 0)).onClick.AddListener(() => StepConfig(ci));
            Refresh(ci);
            row++;
        }
        // The OK button takes the row after the last config line; pressing it saves all settings,
        // destroys the window, then calls onDone before the Lua function.
        AddButton("btn_ok", "OK", new Vector3(0, 150 - row * 60, 0)).onClick.AddListener(() =>
        {
            AppEngine.SaveConfig();
            UnityEngine.Object.Destroy(m_window);
            if (onDone != null)
            {
                onDone();
            }
            if (lua != null)
            {
                lua.call();
            }
        });
    }

    /// <summary>
    /// Moves the index to the next allowed value and wraps at the end: with values [0, 1, 2] and
    /// current position 2, (2 + 1) % 3 = 0 selects 0. An empty list throws DivideByZeroException at
    /// the modulo.
    /// </summary>
    void StepConfig(AppEngine.ConfigIndex ci)
    {
        List<int> values = AppEngine.GetConfigValues(ci);
        int next = values[(AppEngine.GetIndex(ci) + 1) % values.Count];
        AppEngine.SaveConfig(ci, next);
        Refresh(ci);
    }

    /// <summary>
    /// Shows "name: description (value)", rebuilt from AppEngine each time so the label follows a
    /// saved step.
    /// </summary>
    void Refresh(AppEngine.ConfigIndex ci)
    {
        m_lines[ci].text = string.Format("{0}: {1} ({2})", ci, AppEngine.GetConfigDes(ci), AppEngine.GetConfigValue(ci));
    }

    /// <summary>
    /// The position is local to the parent, so a label made for a button at Vector3.zero sits on
    /// the button's centre.
    /// </summary>
    static Text AddText(Transform parent, string name, string content, Vector3 pos)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = pos;
        Text text = go.AddComponent<Text>();
        text.text = content;
        return text;
    }

    /// <summary>
    /// Makes an Image, a centred text child and a Button under m_window.
    /// </summary>
    Button AddButton(string name, string label, Vector3 pos)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(m_window.transform, false);
        go.transform.localPosition = pos;
        go.AddComponent<Image>();
        AddText(go.transform, "lab", label, Vector3.zero);
        return go.AddComponent<Button>();
    }
}
