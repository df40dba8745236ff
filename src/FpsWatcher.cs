// The frame rate counter: counts frames and renews Fps every second.
using UnityEngine;

public class FpsWatcher
{
    private int m_frames = 0;
    private float m_time = 0;

    public float Fps { get; private set; }

    /// <summary>
    /// Called once a frame; Fps is renewed every second.
    /// </summary>
    public void OnUIUpdate()
    {
        m_frames++;
        m_time += Time.deltaTime;
        if (m_time >= 1f)
        {
            Fps = m_frames / m_time;
            m_frames = 0;
            m_time = 0;
        }
    }
}
