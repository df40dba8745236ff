// The timer helper: a behaviour that other code runs delayed actions on as coroutines.
using System;
using System.Collections;
using UnityEngine;
using SLua;

[CustomLuaClass]
public class MyTimeTool : MonoBehaviour
{
    private static MyTimeTool m_instance;

    /// <summary>
    /// Made on its own object the first time it is asked for, kept across scene loads.
    /// </summary>
    public static MyTimeTool GetInstance()
    {
        if (m_instance == null)
        {
            GameObject obj = new GameObject("MyTimeTool");
            DontDestroyOnLoad(obj);
            m_instance = obj.AddComponent<MyTimeTool>();
        }
        return m_instance;
    }

    /// <summary>
    /// Coroutine: waits the given seconds, then runs the action.
    /// </summary>
    public IEnumerator DelayToExecute(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        if (action != null)
        {
            action();
        }
    }
}
