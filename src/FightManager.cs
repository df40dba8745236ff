// The fight managers: the fight's event hub and scene objects (cameras, fight group, effect layers).
using UnityEngine;
using SLua;

/// <summary>
/// Entry to the fight: its events go through the game's one EventManager, its scene through
/// FightSceneManager.
/// </summary>
public class FightManager
{
    private static FightManager m_instance;

    /// <summary>
    /// The argument is accepted from callers that pass one (always null here) and not used.
    /// </summary>
    public static FightManager GetInstance(object arg = null)
    {
        if (m_instance == null)
        {
            m_instance = new FightManager();
        }
        return m_instance;
    }

    public EventManager EventMgr
    {
        get { return EventManager.GetInstance(); }
    }

    public FightSceneManager FightSceneMgr
    {
        get { return FightSceneManager.GetInstance(); }
    }
}

/// <summary>
/// The hero fight scene. Its cameras, UI and background are set by whoever builds the scene (the
/// prefab's fields); the fight group is its child "FightGroup", made when missing.
/// </summary>
[CustomLuaClass]
public class FightSceneManager : MonoBehaviour
{
    private static FightSceneManager m_instance;

    public Camera m_fight3DCamera;

    public FightUI fightUI;

    public GameObject m_fightBack;

    private GameObject m_fightGroup;

    /// <summary>
    /// The scene's manager; one is made on its own object when the scene has none.
    /// </summary>
    public static FightSceneManager GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new GameObject("FightSceneManager").AddComponent<FightSceneManager>();
        }
        return m_instance;
    }

    void Awake()
    {
        m_instance = this;
    }

    public GameObject GetFightGroup()
    {
        if (m_fightGroup == null)
        {
            Transform group = transform.Find("FightGroup");
            m_fightGroup = (group != null) ? group.gameObject : new GameObject("FightGroup");
            m_fightGroup.transform.SetParent(transform, false);
        }
        return m_fightGroup;
    }
}

/// <summary>
/// The fight's UI layer and the camera that draws it.
/// </summary>
public class FightUI : MonoBehaviour
{
    public Camera m_uiCamera;

    public Camera GetUICamera()
    {
        return m_uiCamera;
    }
}

/// <summary>
/// The lord fight scene; m_effectBack is the layer its position effects go to.
/// </summary>
[CustomLuaClass]
public class FightLordSceneManager : MonoBehaviour
{
    private static FightLordSceneManager m_instance;

    public Transform m_effectBack;

    public static FightLordSceneManager GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new GameObject("FightLordSceneManager").AddComponent<FightLordSceneManager>();
        }
        return m_instance;
    }

    void Awake()
    {
        m_instance = this;
    }
}
