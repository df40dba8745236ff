// The parts of a fighter's prefab: HUD text, blood bar, LOD meshes and role materials.
using System.Collections.Generic;
using UnityEngine;
using SLua;

/// <summary>
/// Floating fight texts (damage, heal...) over an actor; each is kept for m_lifeTime seconds.
/// </summary>
public class FightHUDText : MonoBehaviour
{
    public enum Type
    {
        Damage,
        Critical,
        Heal,
        Miss,
    }

    private class HUDText
    {
        public string text;
        public Type type;
        public float leftTime;
    }

    public float m_lifeTime = 1f;

    private List<HUDText> m_texts = new List<HUDText>();

    public void AddText(string text, Type type)
    {
        m_texts.Add(new HUDText { text = text, type = type, leftTime = m_lifeTime });
    }

    void Update()
    {
        for (int i = m_texts.Count - 1; i >= 0; i--)
        {
            m_texts[i].leftTime -= Time.deltaTime;
            if (m_texts[i].leftTime <= 0f)
            {
                m_texts.RemoveAt(i);
            }
        }
    }

    public void Clear()
    {
        m_texts.Clear();
    }

    public void Dispose()
    {
        Destroy(gameObject);
    }
}

/// <summary>
/// Marks an actor's blood bar; ActorRendererBase moves it over the actor and pools it.
/// </summary>
public class ActorBloodBar : MonoBehaviour
{
}

/// <summary>
/// Mesh levels of detail, from the finest (level 0) down.
/// </summary>
public class LODSwitcher : MonoBehaviour
{
    public Mesh[] meshes;

    /// <summary>
    /// A level past the last gives the coarsest mesh; null when there are no meshes.
    /// </summary>
    public Mesh GetMesh(int level)
    {
        if (meshes == null || meshes.Length == 0)
        {
            return null;
        }
        return meshes[Mathf.Clamp(level, 0, meshes.Length - 1)];
    }
}

/// <summary>
/// The role's own materials, given to the renderers under it in order. Awake is public so a
/// renderer can put them back after something else (e.g. a dissolve) replaced them.
/// </summary>
[CustomLuaClass]
public class RoleShaderChange : MonoBehaviour
{
    public Material[] m_materials;

    public void Awake()
    {
        if (m_materials == null)
        {
            return;
        }
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length && i < m_materials.Length; i++)
        {
            if (m_materials[i] != null)
            {
                renderers[i].material = m_materials[i];
            }
        }
    }
}
