// The hero-show helpers: effect attach points, the effect list per hero, and hero voice playback.
using System.Collections.Generic;
using UnityEngine;
using SLua;

/// <summary>
/// The show stage's effect attach points: each child of this object, by its name.
/// </summary>
public class EffectsNode : MonoBehaviour
{
    public static Dictionary<string, Transform> ShowEffects = new Dictionary<string, Transform>();

    /// <summary>
    /// A new stage replaces the points of the last one; duplicate names keep the first child.
    /// </summary>
    void Awake()
    {
        ShowEffects.Clear();
        foreach (Transform child in transform)
        {
            if (!ShowEffects.ContainsKey(child.name))
            {
                ShowEffects.Add(child.name, child);
            }
        }
    }
}

/// <summary>
/// Heroes that show more than one effect: hero id -> entries "name-suffix", filled by the game.
/// </summary>
public class EffectsDataCtrl
{
    public static Dictionary<string, List<string>> EffectsData = new Dictionary<string, List<string>>();
}

/// <summary>
/// Sound is a device: the audio asked for is logged, not played.
/// </summary>
[CustomLuaClass]
public class AudioMgr
{
    private static AudioMgr m_instance;

    public static AudioMgr Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new AudioMgr();
            }
            return m_instance;
        }
    }

    public void PlayHeroAudio(string audioName)
    {
        Debug.Log("PlayHeroAudio: " + audioName);
    }
}
