// The pooled effect: a timed life that ends by returning it to the resource pool.
using UnityEngine;

/// <summary>
/// An m_destroyTime of -1 means untimed: the effect stays until something calls DestroyByOther.
/// </summary>
public class Effect : MonoBehaviour
{
    public float m_destroyTime = -1f;

    private float m_leftTime;

    private bool m_isDestroy;

    void OnEnable()
    {
        InitOnEnable();
    }

    /// <summary>
    /// Starts a new life: the timer runs from m_destroyTime again.
    /// </summary>
    public void InitOnEnable()
    {
        m_leftTime = m_destroyTime;
        m_isDestroy = false;
    }

    void Update()
    {
        if (m_isDestroy || m_destroyTime == -1f)
        {
            return;
        }
        m_leftTime -= Time.deltaTime;
        if (m_leftTime <= 0f)
        {
            DestroyByOther();
        }
    }

    /// <summary>
    /// Returns the effect to the pool once per life.
    /// </summary>
    public void DestroyByOther()
    {
        if (m_isDestroy)
        {
            return;
        }
        m_isDestroy = true;
        ResourcePoolManager.GetInstance().DespawnResource(transform);
    }

    public void SetParent(Transform parent)
    {
        transform.SetParent(parent);
    }
}
