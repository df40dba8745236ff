/*
 * Turns touch input into top-down camera control over a map: one finger pans the object this
 * script sits on, two fingers pinch-zoom the main camera's field of view. Update reads touches
 * each frame and then calls CameraChangeZoom, which also runs the after-release behaviour. After
 * release, the view either tweens back inside the 0–1000 range on x and z or keeps gliding and
 * slows down. MoveCameraEx is the single place that moves the object; it sets the bounce flag that
 * CameraChangeZoom reads. The static UIShow and the instance IsAllowToMove flags suspend all of
 * this while UI is shown or a bounce tween runs.
 */
using UnityEngine;

using DG.Tweening;
using SLua;
using globalDefine;

[SLua.CustomLuaClass]
public class ViewController : MonoBehaviour
{
    CharacterController controller;
    /// <summary>
    /// Static and shared by every instance. While true, Update returns at once, so neither touches
    /// nor zoom easing nor inertia are processed; CameranEnble sets it.
    /// </summary>
    public static bool UIShow = false;

    /// <summary>
    /// Last screen position of the single finger. It is advanced on every Moved frame, so each pan
    /// step uses only that frame's movement.
    /// </summary>
    Vector2 first = Vector2.zero;
    Vector2 second = Vector2.zero;
    /// <summary>
    /// Ground-plane delta of the last accepted drag step. Its direction and length seed the inertia
    /// glide after release.
    /// </summary>
    Vector3 endMoveDistance = Vector3.zero;
    /// <summary>
    /// Deceleration per second of the inertia speed. From the 0.8 cap, speed reaches zero after 0.8
    /// / 0.4 = 2 seconds.
    /// </summary>
    float speedAdd = 0.4f;
    float speedMax = 0.8f;
    float MoveSpeed = 0.8f;
    float lastDist = 0f;
    bool _scaleflag = false;

    Vector3 posCamera = new Vector3(0, 15, -15);
    public MapManager m_MapManager;
    public bool IsAllowToMove = true;

    const float maxFieldOfView = 25;
    const float minFieldOfView = 15;
    const float defaultFieldOfView = 20;

    void Awake()
    {
        // Set on every Awake, so the instance awakened last is the one Instance returns.
        Instance = this;
    }

    void Start()
    {
        controller = this.GetComponent<CharacterController>();

        BindCamera();
        if (Camera.main)
        {
            Camera.main.fieldOfView = defaultFieldOfView;
            // Remembered so the camera's local position can be restored when an inertia glide
            // ends.
            posCamera = Camera.main.transform.localPosition;
        }
    }

    bool moveFalg = false;//相机移动
    bool upZoomFalg = false;
    bool downZoomFalg = false;
    float timeSpeed = 0.0f;
    float curSpeedMax = 0.0f;
    bool m_bounceFlag = false;//相机惯性移动后出界回弹
    bool m_touchEnd = false;
    void Update()
    {
        if (UIShow == true)
            return;
        if (IsAllowToMove == false)
            return;

        if (Input.touchCount == 0)
        {
            // Clearing this makes the next pinch take its first finger distance as the baseline,
            // so the zoom does not jump.
            _scaleflag = false;
        }
        else if (Input.touchCount == 1)
        {
            if (MainSceneCD.IsPointerOverUIObject())
                return;
            Touch oneFinger = Input.GetTouch(0);

            if (oneFinger.phase == TouchPhase.Began)
            {
                // A new touch stops any glide still running from the previous release.
                curSpeedMax = 0;
                moveFalg = false;
                first = oneFinger.position;
                m_touchEnd = false;
            }
            else if (oneFinger.phase == TouchPhase.Moved)
            {
                second = oneFinger.position;

                Vector3 firstPoint = CalculatePoint(first);
                Vector3 secondPoint = CalculatePoint(second);

                // Previous ground point minus current one: dragging the finger moves the view the
                // opposite way, so the map follows the finger.
                Vector3 deltaDistance = firstPoint - secondPoint;

                var curDist = Vector2.Distance(first, second);

                // A jump of more than 250 screen pixels in one frame is treated as a glitch and
                // neither pans nor seeds inertia. The last point is still updated.
                if (curDist <= 250.00f)
                {
                    MoveCameraEx(deltaDistance);
                    endMoveDistance = deltaDistance;
                }

                first = second;

                moveFalg = true;
            }
            else if (oneFinger.phase == TouchPhase.Ended)
            {
                timeSpeed = 0.0f;
                // The release speed is the last step's length capped at speedMax. For example, a
                // 1.3 step becomes 0.8, and a 0.5 step stays 0.5.
                if (endMoveDistance.magnitude > speedMax)
                {
                    curSpeedMax = speedMax;
                }
                else
                {
                    curSpeedMax = endMoveDistance.magnitude;
                }
                // OnControllerColliderHit sets this flag back to true.
                global.showGrid = false;
                m_touchEnd = true;
            }
        }
        else if (Input.touchCount > 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                Touch touch0 = Input.GetTouch(0);
                Touch touch1 = Input.GetTouch(1);

                var curDist = Vector2.Distance(touch0.position, touch1.position);
                if (!_scaleflag)
                {
                    lastDist = curDist;
                    _scaleflag = true;
                }
                // The change in finger distance since the last pinch frame. Spreading the fingers
                // by 10 pixels lowers the field of view by 2 (zoom in), clamped to 15–25.
                var scale = (curDist - lastDist);
                lastDist = curDist;
                float fieldOfView = Camera.main.fieldOfView;
                fieldOfView -= scale * 0.2f;
                fieldOfView = Mathf.Clamp(fieldOfView, minFieldOfView, maxFieldOfView);
                Camera.main.fieldOfView = fieldOfView;
            }
        }

        if (Camera.main)
        {
            // Runs on every frame that reaches this point, including frames with no touches, so
            // glides and bounces continue after the finger lifts.
            CameraChangeZoom();
        }
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        global.showGrid = true;
    }

    void OnDestroy()
    {
    }

    public static ViewController Instance { get; private set; }

    /// <summary>
    /// 拖拽
    /// </summary>
    public void DragEvent()
    {
    }

    /// <summary>
    /// 视图拖拽
    /// </summary>
    void MoveCameraEx(Vector3 delta, bool flag = false)
    {
        // Two clamps are applied. The position itself may overshoot the 0–1000 range by up to 1
        // unit (−1 to 1001). The tighter copy is only used to detect that overshoot.
        Vector3 newLocalPosition = transform.localPosition + delta * MoveSpeed;
        Vector3 hardClampedPosition = newLocalPosition;

        newLocalPosition.x = Mathf.Clamp(newLocalPosition.x, -1, 1001);
        newLocalPosition.z = Mathf.Clamp(newLocalPosition.z, -1, 1001);

        hardClampedPosition.x = Mathf.Clamp(hardClampedPosition.x, 0, 1000);
        hardClampedPosition.z = Mathf.Clamp(hardClampedPosition.z, 0, 1000);

        transform.localPosition = newLocalPosition;

        // For example, x = 1000.6 is kept as the position but clamps to 1000, so the view is
        // marked as needing a bounce.
        if (hardClampedPosition - newLocalPosition != Vector3.zero)
            m_bounceFlag = true;
        else
            m_bounceFlag = false;
    }

    /// <summary>
    /// 视距拉伸
    /// </summary>
    void CameraChangeZoom()
    {
        // These flags ease the field of view back toward the 15–25 range by 0.1 per frame once it
        // is outside that range.
        if (upZoomFalg == true)
        {
            Camera.main.fieldOfView -= 0.1f;
            if (Camera.main.fieldOfView <= maxFieldOfView)
            {
                upZoomFalg = false;
            }
        }
        if (downZoomFalg == true)
        {
            Camera.main.fieldOfView += 0.1f;
            if (Camera.main.fieldOfView > minFieldOfView)
            {
                downZoomFalg = false;
            }
        }

        if (Camera.main.fieldOfView > maxFieldOfView)
        {
            upZoomFalg = true;
        }

        if (Camera.main.fieldOfView < minFieldOfView)
        {
            downZoomFalg = true;
        }

        // On release outside the range, input is locked and the object tweens back to the clamped
        // point over 0.4 seconds. The sequence callback unlocks input when the tween finishes.
        if (m_touchEnd && m_bounceFlag)
        {
            m_bounceFlag = false;

            IsAllowToMove = false;
            m_touchEnd = false;
            moveFalg = false;

            Vector3 value = this.transform.localPosition;

            value.x = Mathf.Clamp(value.x, 0, 1000);
            value.z = Mathf.Clamp(value.z, 0, 1000);

            var tween = this.transform.DOMove(value, 0.4f);
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(tween);
            mySequence.AppendCallback(() => { IsAllowToMove = true; });
        }
        else if (moveFalg && curSpeedMax > 0.2f)
        {
            timeSpeed += Time.deltaTime;
            // Linear decay. With curSpeedMax 0.6, the speed after 0.5 seconds is 0.6 − 0.4 × 0.5 =
            // 0.4, applied along the last drag direction each frame.
            float speedCur = curSpeedMax - speedAdd * timeSpeed;
            if (speedCur > 0)
            {
                Vector3 speed = endMoveDistance.normalized * speedCur;
                MoveCameraEx(speed, true);
            }
            else
            {
                moveFalg = false;
                // When the glide ends, the camera's local offset is reset to the one saved in
                // Start.
                Camera.main.transform.localPosition = posCamera;
            }
        }
    }

    /// <summary>
    /// 计算射线点击位置
    /// </summary>
    Vector3 CalculatePoint(Vector2 point)
    {
        Ray ray = Camera.main.ScreenPointToRay(point);

        float CameraDeltaY = 0.0f;

        // Intersects the view ray with the ground plane y = 0. For example, origin y 15 and
        // direction y −0.5 give t = 30, and x and z are read at that distance.
        float t = (CameraDeltaY - ray.origin.y) / ray.direction.y;
        float x = (ray.origin.x + t * ray.direction.x);
        float z = (ray.origin.z + t * ray.direction.z);

        return new Vector3(x, 0.0f, z);
    }

    public static GameObject mainCamera;
    /// <summary>
    /// 绑定主相机
    /// </summary>
    public static GameObject BindCamera()
    {
        // The first object tagged MainCamera is cached statically. The lookup repeats only while
        // the cache is null.
        if (mainCamera == null)
        {
            mainCamera = GameObject.FindWithTag("MainCamera");
        }
        return mainCamera;
    }

    public static void CameranEnble(bool enable)
    {
        GameObject go = BindCamera();
        if (go != null)
        {
            go.GetComponent<Camera>().enabled = enable;
        }
        // Disabling the camera also sets UIShow, which pauses all touch handling in Update.
        UIShow = !enable;
    }
}
