// The baked-mesh animation data: clips of per-frame meshes per model, kept by model id.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the baked animations of each model; the game registers them as it loads them.
/// </summary>
public class SequnceRendererManager
{
    private static SequnceRendererManager m_instance;

    private Dictionary<int, SequnceAnimation> m_animations = new Dictionary<int, SequnceAnimation>();

    public static SequnceRendererManager GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new SequnceRendererManager();
        }
        return m_instance;
    }

    public void Register(int modelId, SequnceAnimation animation)
    {
        m_animations[modelId] = animation;
    }

    /// <summary>
    /// Null for a model that was never registered.
    /// </summary>
    public SequnceAnimation GetSequneAnimation(int modelId)
    {
        SequnceAnimation animation;
        m_animations.TryGetValue(modelId, out animation);
        return animation;
    }
}

/// <summary>
/// One model's clips by action name.
/// </summary>
public class SequnceAnimation
{
    public Dictionary<string, SequnceClip> SequnceAnimationDic = new Dictionary<string, SequnceClip>();
}

/// <summary>
/// One action: a mesh per frame, shown one frame every 0.033 s.
/// </summary>
public class SequnceClip
{
    public string AnimationName;

    public bool IsLoop;

    public List<Mesh> Animations = new List<Mesh>();
}
