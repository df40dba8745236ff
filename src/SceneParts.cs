// Main-scene and world-map components: fog unlock, the train, Arabic layout marks, render queues, the map.
using UnityEngine;
using SLua;

/// <summary>
/// Added to a plot fog when it is unlocked: the fog plays its effect for effectTime seconds, then
/// is hidden and this component goes.
/// </summary>
public class UnlockEffectControl : MonoBehaviour
{
    public float effectTime = 2f;

    private float m_time;

    void Update()
    {
        m_time += Time.deltaTime;
        if (m_time >= effectTime)
        {
            gameObject.SetActive(false);
            Destroy(this);
        }
    }
}

/// <summary>
/// The main scene's train: moves forward at m_speed until CartStop. The gates (Inlet, Outlet)
/// reach it through _CarController.
/// </summary>
[CustomLuaClass]
public class CarController : MonoBehaviour
{
    public static CarController _CarController;

    public bool NeedToStop;

    public float m_speed = 1f;

    void Awake()
    {
        _CarController = this;
    }

    void Update()
    {
        transform.Translate(0, 0, m_speed * Time.deltaTime);
    }

    public void CartStop()
    {
        m_speed = 0f;
    }
}

/// <summary>
/// Marks a UI node that ArabReverse treats specially when mirroring the layout.
/// </summary>
public class IsSpecialInArab : MonoBehaviour
{
    public bool HasMakeChange;

    public bool TextAlignForce;

    public bool ScaleDontReverse;

    public bool PositionChange;
}

/// <summary>
/// Draws the renderers under this object in the given render queue.
/// </summary>
public class RenderQueueSetting : MonoBehaviour
{
    public int renderQueue = 3000;

    void Start()
    {
        SetRenderQueue();
    }

    public void SetRenderQueue()
    {
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            Material mat = renderer.material;
            if (mat != null)
            {
                mat.renderQueue = renderQueue;
            }
        }
    }
}

/// <summary>
/// The world map's manager, referenced by ViewController.
/// </summary>
public class MapManager : MonoBehaviour
{
}
