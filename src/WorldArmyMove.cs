/*
 * Shows a unit moving on the world map by picking one of eight sprite-atlas rows from its heading.
 * The row is written to the material's "_Row" property. Awake caches the renderer's material and
 * applies the default row. SetMoveDirection turns an XZ move into a row and then reapplies the
 * child render queue. SetRow sets a row directly.
 */
using UnityEngine;

public class WorldArmyMove : MonoBehaviour
{
  private const float ANGLE_UP_MAX          = 22.5f;
  private const float ANGLE_RIGHT_UP_MAX    = 67.5f;
  private const float ANGLE_RIGHT_MAX       = 112.5f;
  private const float ANGLE_RIGHT_DOWN_MAX  = 157.5f;
  private const float ANGLE_DOWN_MAX        = 202.5f;
  private const float ANGLE_LEFT_DOWN_MAX   = 247.5f;
  private const float ANGLE_LEFT_MAX        = 292.5f;
  private const float ANGLE_LEFT_UP_MAX     = 337.5f;
  private const int   ROW_UP                = 3;
  private const int   ROW_RIGHT_UP          = 2;
  private const int   ROW_RIGHT             = 1;
  private const int   ROW_RIGHT_DOWN        = 8;
  private const int   ROW_DOWN              = 7;
  private const int   ROW_LEFT_DOWN         = 6;
  private const int   ROW_LEFT              = 5;
  private const int   ROW_LEFT_UP           = 4;
  private const int   MAP_ROTATION          = -45;

  private Material  m_mat;
  private RenderQueueSetting  m_renderQueueSetting;
  private int       m_row = ROW_RIGHT;

  void Awake()
  {
    // Renderer.material returns this renderer's own material instance, so changing the row never
    // affects other objects that share the asset.
    m_mat = GetComponent<Renderer>().material;
    m_renderQueueSetting = GetComponentInChildren<RenderQueueSetting>();
    UpdateAtlasRow();
  }

  public void SetMoveDirection(Vector3 from, Vector3 to)
  {
    // The angle runs clockwise from +Z. Moving along +X gives 90, then 45 after the -45 offset,
    // which selects ROW_RIGHT_UP.
    float ang = Vector2.SignedAngle(new Vector2(to.x, to.z) - new Vector2(from.x, from.z), Vector2.up);
    ang += MAP_ROTATION;
    // Negative results wrap up by 360. For example, moving along -X gives -90, then -135, then
    // 225, which selects ROW_LEFT_DOWN.
    if(ang < 0f) ang += 360f;
    else if(ang > 360f) ang -= 360f;

    // Any angle from 337.5 upward or below 22.5 falls through to ROW_UP.
    if(ang >= ANGLE_UP_MAX && ang < ANGLE_RIGHT_UP_MAX)
      m_row = ROW_RIGHT_UP;
    else if(ang >= ANGLE_RIGHT_UP_MAX && ang < ANGLE_RIGHT_MAX)
      m_row = ROW_RIGHT;
    else if(ang >= ANGLE_RIGHT_MAX && ang < ANGLE_RIGHT_DOWN_MAX)
      m_row = ROW_RIGHT_DOWN;
    else if(ang >= ANGLE_RIGHT_DOWN_MAX && ang < ANGLE_DOWN_MAX)
      m_row = ROW_DOWN;
    else if(ang >= ANGLE_DOWN_MAX && ang < ANGLE_LEFT_DOWN_MAX)
      m_row = ROW_LEFT_DOWN;
    else if(ang >= ANGLE_LEFT_DOWN_MAX && ang < ANGLE_LEFT_MAX)
      m_row = ROW_LEFT;
    else if(ang >= ANGLE_LEFT_MAX && ang < ANGLE_LEFT_UP_MAX)
      m_row = ROW_LEFT_UP;
    else
      m_row = ROW_UP;
    UpdateAtlasRow();
    if (m_renderQueueSetting) {
      m_renderQueueSetting.SetRenderQueue();
    }
  }

  public void SetRow(int row)
  {
    m_row = row;
    UpdateAtlasRow();
  }

  private void UpdateAtlasRow()
  {
    // Does nothing if there is no material or if the shader has no _Row property.
    if(m_mat != null && m_mat.HasProperty("_Row"))
      m_mat.SetFloat("_Row", m_row);
  }
}
