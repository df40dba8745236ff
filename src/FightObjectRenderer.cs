// The base of the fight renderers: position, scale, colour and dissolve of a fighter's body.
using UnityEngine;

/// <summary>
/// Colour and dissolve go through the materials of every renderer under this object; dissolving
/// runs "_DissolveValue" from 1 (whole) down to 0 (gone) in Update.
/// </summary>
public class FightObjectRenderer : MonoBehaviour
{
    public float m_dissolveSpeed = 1f;

    private bool m_isDissolving;

    private float m_dissolveValue = 1f;

    /// <summary>
    /// Nothing to set up here; subclasses extend it and call base.Awake().
    /// </summary>
    public virtual void Awake()
    {
    }

    public virtual void Update()
    {
        if (!m_isDissolving)
        {
            return;
        }
        m_dissolveValue = Mathf.Max(0f, m_dissolveValue - m_dissolveSpeed * Time.deltaTime);
        SetDissolveValue(m_dissolveValue);
        if (m_dissolveValue <= 0f)
        {
            m_isDissolving = false;
        }
    }

    public void SetPosition(Vector3 position)
    {
        transform.localPosition = position;
    }

    public Vector3 GetPosition()
    {
        return transform.localPosition;
    }

    public void SetScale(Vector3 scale)
    {
        transform.localScale = scale;
    }

    /// <summary>
    /// White is the materials' own colour.
    /// </summary>
    public void SetColor(Color color)
    {
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            Material mat = renderer.material;
            if (mat != null)
            {
                mat.SetColor("_Color", color);
            }
        }
    }

    public void EnableDisslove()
    {
        m_isDissolving = true;
        m_dissolveValue = 1f;
        SetDissolveValue(m_dissolveValue);
    }

    public void DisableDisslove()
    {
        m_isDissolving = false;
        m_dissolveValue = 1f;
        SetDissolveValue(m_dissolveValue);
    }

    private void SetDissolveValue(float value)
    {
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            Material mat = renderer.material;
            if (mat != null)
            {
                mat.SetFloat("_DissolveValue", value);
            }
        }
    }
}
