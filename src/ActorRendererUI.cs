/*
 * Lets a touch rotate the model seen by the camera named ShowCamera with a horizontal drag, and
 * fires a Lua callback when the touch ends. A gesture starts only when a touch begins on this
 * object's collider in the character layer. ResetRaycast sets the flags that gate rotation and the
 * callback. The static ISENABLERAYCAST turns checking off for every instance.
 */
using System.Linq;
using UnityEngine;
using SLua;

[CustomLuaClass]
public class ActorRendererUI : MonoBehaviour
{
	private RaycastHit hitInfo = default(RaycastHit);

	private Ray ray = default(Ray);

	private Camera showCamera;

	public bool m_isCheck;

	public bool m_enabledRotate;

	public bool m_enabledClick;

	private bool m_rayCastStart;

	private float m_axisXMove = 0f;

	private float m_lastButtonDownTime = 0f;

	private readonly float m_rotateClickSwitchTime = 0.5f;

	public static bool ISENABLERAYCAST;

	/// <summary>
	/// Lua function called when a gesture ends, if clicks are enabled.
	/// </summary>
	private LuaFunction m_callBack = null;

	public ActorRendererUI()
	{
		this.m_callBack = null;
	}

	public void ReSetCallBack(LuaFunction callBack)
	{
		this.m_callBack = callBack;
	}

	public void ResetRaycast(bool isRotate, bool isClick)
	{
		this.m_isCheck = true;
		this.m_enabledRotate = isRotate;
		this.m_enabledClick = isClick;
	}

	public void Update()
	{
		if (this.m_isCheck)
		{
            this.CheckRayCast();
        }
    }

	public void CheckRayCast()
	{
		if (!ISENABLERAYCAST)
		{
			return;
		}
		// The camera is looked up by name and cached. If none exists, checking stops until
		// ResetRaycast sets m_isCheck again.
		if (showCamera == null && m_isCheck)
		{
			showCamera = Camera.allCameras.ToList().Find((Camera c) =>
			{
				return c.name == "ShowCamera";
			});
		}
		if (showCamera == null)
		{
			m_isCheck = false;
			return;
		}
		if (Input.touches.Length == 0)
		{
            return;
        }
		ray = showCamera.ScreenPointToRay(Input.touches[0].position);
		// Only the character layer (mask 256) is hit. Once a gesture has started, a touch over
		// empty space still turns the model and ends the gesture.
		LayerMask layerMask = 256;
		if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, layerMask.value) || m_rayCastStart)
		{
            GlobalValue.DebugDrawLine(showCamera.transform.position, hitInfo.point, Color.red, 0f);
			if (Input.touches[0].phase == TouchPhase.Began && hitInfo.collider != null && hitInfo.collider.gameObject.layer == LayerMask.NameToLayer("character") && hitInfo.transform == base.transform)
			{
				m_rayCastStart = true;
			}
			if (m_rayCastStart)
			{
				if (Input.touches[0].phase == TouchPhase.Ended)
				{
					m_rayCastStart = false;
					if (m_callBack != null && m_enabledClick)
					{
						m_callBack.call();
					}
				}
				if (m_enabledRotate)
				{
					// Rotates about the world up axis through the model, by 12 degrees per unit of
					// the Mouse X axis, with the sign flipped.
					base.transform.RotateAround(base.transform.position, Vector3.up, (0f - Input.GetAxis("Mouse X")) * 12f);
				}
				// Adds up the absolute horizontal movement made during the gesture.
				m_axisXMove += Mathf.Abs(Input.GetAxis("Mouse X"));
			}
		}
	}
}
