/*
 * Drives the main scene's touch camera. A one-finger drag projects both finger points onto the
 * ground and pans ItemOffset by the difference, clamped to a visible rectangle. After release the
 * last pan step seeds a decaying glide. A tap raycasts and passes the hit object to
 * ClickOnCallBack, whose handlers tween this transform toward the object and then call into Lua
 * through BuildData. A two-finger pinch changes Camera.main's field of view, and CameraChangeZoom
 * runs after the touch handling each frame, easing it back into 25 to 41 and running the glide.
 * IsAllowToMove being false stops all of this while a building tween runs.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using SLua;
using DG.Tweening;

[CustomLuaClass]
public class MainSceneCD : MonoBehaviour, iScene, IEventReceiver
{
    /// <summary>
    /// Set in Awake, so the most recently awakened instance wins; click handlers and CameraPosInit
    /// go through it.
    /// </summary>
    public static MainSceneCD Instance { get; private set; }
    Vector2 lastMousePos = Vector2.zero;
    Vector2 NewMousePos = Vector2.zero;
    Vector3 lastT = Vector2.zero;
    Vector3 endMoveDistance = new Vector3(0, 0, 0);

    private CharacterController controller;
    private float lastDis;

    /// <summary>
    /// Transform that panning moves; its local x and z are kept inside the Visible bounds.
    /// </summary>
    public Transform ItemOffset;
    /// <summary>
    /// 推拉加速度
    /// </summary>
    float speedAdd = 0.25f;
    /// <summary>
    /// 推拉速度上限
    /// </summary>
    float speedMax = 0.5f;
    /// <summary>
    /// Set by every drag move; together with curSpeedMax above 0.3 it lets CameraChangeZoom run the
    /// glide.
    /// </summary>
    bool moveFalg = false;
    /// <summary>
    /// Set while the field of view is above the maximum; each frame then lowers it by 0.1 until it
    /// is back within range.
    /// </summary>
    bool upZoomFalg = false;
    bool downZoomFalg = false;
    /// <summary>
    /// 惯性计时
    /// </summary>
    float timeSpeed = 0;
    /// <summary>
    /// 惯性滑屏速度上限
    /// </summary>
    float curSpeedMax = 0f;

    /// <summary>
    /// Scales each ground delta in MoveCameraEx, so a delta of 1 moves ItemOffset 1.2.
    /// </summary>
    float MoveSpeed = 1.2f;
    const float maxFieldOfView = 41f;
    const float minFieldOfView = 25f;
    const float defaultFieldOfView = 35f;
    const int MainPanelOnEvent = 990005;
    /// <summary>
    /// The first CameraPosInit focuses a building and clears this; later calls restore CamerPos.
    /// </summary>
    public static bool LoginPos = true;
    public static Vector3 CamerPos=Vector3.zero;
    //摄像头Y范围    
    public const float YDown = 5f;
    public const float YUp = 15f;

    const float MovSpeed = 0.07f;
    

    /// <summary>
    /// Bounds for ItemOffset's local x and z; the Y-named pair applies to z, the ground's depth
    /// axis.
    /// </summary>
    private float VisibleMinX = -45;
    private float VisibleMinY = -70;
    private float VisibleMaxX = 26;
    private float VisibleMaxY = 40;

    private bool isMouseDrag = false;
    public bool IsAllowToMove = true;
    private bool _scaleflag;
    float lastDist;
    private Vector2 Drag;
    float xPos;
    float yPos;
    float ymin, ymax;
    public float Xpos
    {
        get
        {
            return xPos;
        }
        set
        {
            xPos = Mathf.Clamp(value,VisibleMinX,VisibleMaxX);
        }
    }

    public float Ypos
    {
        get
        {
            return yPos;
        }
        set
        {
            float xFactor = (base.transform.position.x - -900) / (200 - -900);
            float yOffset = xFactor * 20;
            ymin = YDown + yOffset; ymax = YUp + yOffset;
            // ymin and ymax both shift with the object's x position by up to 20 across the x range
            // -900..200 (x = -350 gives +10, so ymin = 15 and ymax = 25).
            yPos = Mathf.Clamp(value, ymin, ymax);
        }
    }

    /// <summary>
    /// Clamps to the VisibleMinY..VisibleMaxY pair, which bounds the ground's z axis.
    /// </summary>
    public float Zpos
    {
        get
        {
            return zPos;
        }
        set
        {
            zPos = Mathf.Clamp(value, VisibleMinY, VisibleMaxY);
        }
    }

    #region 点击回调
    /// <summary>
    /// Multicast: every raycast hit reaches each handler, and each one filters by the hit object's
    /// parent name.
    /// </summary>
    public Action<GameObject> ClickOnCallBack;
    public Action<Vector2> DragCallBack;
    public Action<float> ZoomCallBack;
    #endregion
    /// <summary>
    /// Becomes true once a touch crosses the drag threshold, so MainDragCallback fires only once
    /// per touch; cleared on release.
    /// </summary>
    private bool m_dragCheck;
    /// <summary>
    /// Armed on touch begin and cleared on release, so CheckPress acts only when the finger is held
    /// for 0.3 s without dragging.
    /// </summary>
    private bool m_pressCheck;
    /// <summary>
    /// Pixels of finger travel since the touch began; above 8 the touch counts as a drag, not a
    /// tap.
    /// </summary>
    private float m_totalDis;
    private Coroutine m_pressCheckCoroutine;
    void Awake()
    {
        Instance = this;
        GlobalValue.BattleType = GameEnum.BattleType.Unkonwn;
    }

    void Start()
    {
        controller = Camera.main.transform.GetComponent<CharacterController>();

        EventManager.GetInstance().RegisterEventReceiver(this, MainPanelOnEvent);
        InitScene();
        // Added here and removed in OnDestroy, so each handler stays subscribed once for the
        // component's lifetime.
        ClickOnCallBack += ClickOnBuild;
        ClickOnCallBack += ClickOnPlot;
        Camera.main.fieldOfView = defaultFieldOfView;
    }

    public void InitScene()
    {
        LoadUI();
        PlayBGM();
        LoadLua();
    }

    public void LoadUI()
    {
    }

    public void PlayBGM()
    {
    }

    public void LoadLua()
    {
    }

    public void OnDestroy()
    {
        ClickOnCallBack -= ClickOnBuild;
        ClickOnCallBack -= ClickOnPlot;
        EventManager.GetInstance().UnRegisterEventReceiver(this, MainPanelOnEvent);
    }

    public void DragEvent()
    {
    }
    /// <summary>
    /// Runs 0.3 s after touch begin; a still-held, undragged touch triggers the same drag lock a
    /// drag does.
    /// </summary>
    private void CheckPress()
    {
        if (isMouseDrag || m_dragCheck || !m_pressCheck)
        {
            return;
        }

        m_pressCheck = false;
        //拖动取消 
        BuildData.MainDragCallback();
    }

    void Update()
    {
        // While a click tween runs, input, zoom correction and glide are all skipped.
        if (IsAllowToMove== false)
        {
            return;
        }
        if (Camera.main == null)
            return;
        // With no fingers down the pinch baseline is cleared, so the next pinch starts from its
        // own distance.
        if (Input.touchCount == 0)
        {
            _scaleflag = false;
        }
        //摄像头移动的点击
        else if (Input.touchCount == 1)
        {
            // Touches over UI end the frame here, which also skips CameraChangeZoom for that
            // frame.
            if (IsPointerOverUIObject())
                return;
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                m_totalDis = 0;
                isMouseDrag = false;
                //控制惯性移动失效
                moveFalg = false;
                curSpeedMax = 0f;
                //取消 点击
                BuildData.MainseneTouchCallback();
                m_pressCheck = true;
                // Only one delayed press check is pending at a time; a new touch cancels the
                // previous one.
                if (m_pressCheckCoroutine != null)
                {
                    MyTimeTool.GetInstance().StopCoroutine(m_pressCheckCoroutine);
                    m_pressCheckCoroutine = null;
                }
                m_pressCheckCoroutine = MyTimeTool.GetInstance().StartCoroutine(
                    MyTimeTool.GetInstance().DelayToExecute(CheckPress, 0.3F));
                if (touch.phase == TouchPhase.Began)
                    Drag = touch.position;
                lastMousePos = touch.position;
            }
            else if (touch.phase == TouchPhase.Moved)
            {
                // The new position comes from Input.mousePosition, while the start and stored
                // positions come from the touch.
                NewMousePos = Input.mousePosition;
                // Projecting both points onto the ground gives the pan in world units, so it
                // follows the finger at any camera angle.
                Vector3 newBeginPos = CalculatePoint(lastMousePos);
                Vector3 newEndPos = CalculatePoint(NewMousePos);
                m_totalDis += Vector2.Distance(NewMousePos, lastMousePos);
                // Accumulated travel decides it; e.g. three moves of 3 px total 9 and make this a
                // drag.
                isMouseDrag = m_totalDis > 8;

                if (!m_dragCheck && isMouseDrag)
                {
                    m_dragCheck = true;
                    //开启拖动锁定
                    BuildData.MainDragCallback();
                }

                // Ground delta from old to new finger point, reversed so the map follows the
                // finger; once applied, kept in endMoveDistance to seed inertia.
                Vector3 delta = newBeginPos - newEndPos;

                var moveDistance = Vector2.Distance(lastMousePos, NewMousePos);

                // A jump over 250 px in one frame is neither applied nor stored for the glide,
                // though lastMousePos still advances.
                if (moveDistance <= 250f)
                {
                    endMoveDistance = delta;
                    MoveCameraEx(delta);
                }

                lastMousePos = NewMousePos;
                moveFalg = true;
                BuildData.MainseneTouchCallback();
            }


            if (touch.phase == TouchPhase.Ended)
            {
                timeSpeed = 0f;
                m_dragCheck = false;
                m_pressCheck = false;
                // The glide's starting speed is the last step's length capped at speedMax; 0.8
                // becomes 0.5, and 0.2 stays 0.2, which is too slow to glide and unlocks at once.
                if (endMoveDistance.magnitude > speedMax)
                {
                    curSpeedMax = speedMax;
                }
                else
                {
                    curSpeedMax = endMoveDistance.magnitude;
                }

                if (curSpeedMax <= 0.3f)
                {
                    BuildData.ReMainDragCallback();
                }
                // A tap raycasts up to 1000 units; a hit goes to ClickOnCallBack, a miss only to
                // MainseneTouchCallback. The glide never runs for a tap, because touch begin
                // cleared moveFalg and only a Moved phase sets it.
                if (!isMouseDrag)
                {
                    isMouseDrag = false;
                    //开启拖动解锁
                    BuildData.ReMainDragCallback();
                    RaycastHit hit;

                    Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);

                    if (Physics.Raycast(ray, out hit, 1000f))
                    {
                        ClickOnCallBack(hit.transform.gameObject);
                    }
                    else
                    {
                        BuildData.MainseneTouchCallback();
                    }
                }
            }
        }
        else if (Input.touchCount > 1)
        {
            //缩放地图时引导停止
            if ((Input.touchCount > 1 && (Input.GetTouch(0).phase == TouchPhase.Began ||
                 Input.GetTouch(1).phase == TouchPhase.Began)))
                //建筑管理界面停止触发
                BuildData.MainseneTouchCallback();
            
            else if (Input.touchCount > 1 && (Input.GetTouch(0).phase == TouchPhase.Moved ||
                                         Input.GetTouch(1).phase == TouchPhase.Moved))
            {
                //点击镜头拉近和拉远时停止引导
                BuildData.MainseneTouchCallback();
                //两个main_camera 计算触控的距离
                Touch oldTouch1 = Input.GetTouch(0);
                Touch oldTouch2 = Input.GetTouch(1);

                float dist = Vector2.Distance(oldTouch1.position, oldTouch2.position);

                // On a pinch's first moving frame the baseline equals the current distance, so the
                // offset is 0.
                if (!_scaleflag)
                {
                    lastDist = dist;
                    _scaleflag = true;
                }

                float offset = dist - lastDist;


                lastDist = dist;

                float fieldOfView = Camera.main.fieldOfView;
                // Spreading the fingers 20 px lowers the field of view by 2, zooming in.
                fieldOfView -= offset * 0.1f;
                // The limits 23..43 let a pinch overshoot the 25..41 range by 2; CameraChangeZoom
                // then eases it back.
                fieldOfView = Mathf.Clamp(fieldOfView, minFieldOfView - 2, maxFieldOfView + 2);
                Camera.main.fieldOfView = fieldOfView;

                MoveCameraZoom();
            }
        }

        if (Camera.main)
        {
            CameraChangeZoom();
        }
    }

    /// <summary>
    /// Overshoot correction: at 43 the up flag is set, then 0.1 is removed each frame until the
    /// value is at most 41. At 23 it climbs until above 25.
    /// </summary>
    private void CameraChangeZoom()
    {
        if (upZoomFalg)
        {
            Camera.main.fieldOfView -= 0.1f;
            if (Camera.main.fieldOfView <= maxFieldOfView)
            {
                upZoomFalg = false;
            }
        }

        if (downZoomFalg)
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

        // Speed falls linearly by speedAdd per second; a start of 0.5 glides for 2 s, each frame
        // moving glideSpeed along the last drag direction.
        if (moveFalg && curSpeedMax > 0.3f)
        {
            timeSpeed += Time.deltaTime;
            float glideSpeed = curSpeedMax - speedAdd * timeSpeed;
            if (glideSpeed > 0)
            {
                Vector3 glideDelta = endMoveDistance.normalized * glideSpeed;
                MoveCameraEx(glideDelta);
            }
            else
            {
                 Debug.Log("惯性移动结束");
                //惯性移动结束 开启拖动解锁
                BuildData.ReMainDragCallback();
                moveFalg = false;
            }
        }
    }

    /// <summary>
    /// Only pulls ItemOffset back inside the Visible bounds after a zoom step.
    /// </summary>
    private void MoveCameraZoom()
    {
        Vector3 position = ItemOffset.transform.localPosition;

        float controllerFOV = Camera.main.fieldOfView;
        if (Camera.main.fieldOfView > maxFieldOfView)
        {
            controllerFOV = maxFieldOfView;
        }

        position.x = Mathf.Clamp(position.x, VisibleMinX, VisibleMaxX);
        position.z = Mathf.Clamp(position.z, VisibleMinY, VisibleMaxY);
        ItemOffset.transform.localPosition = position;
    }



    /// <summary>
    /// Scales the delta by MoveSpeed and clamps x and z, so movement at an edge just stops there.
    /// </summary>
    private void MoveCameraEx(Vector3 delta)
    {
        Vector3 position = ItemOffset.transform.localPosition + delta * MoveSpeed;
        position.x = Mathf.Clamp(position.x, VisibleMinX, VisibleMaxX);
        position.z = Mathf.Clamp(position.z, VisibleMinY, VisibleMaxY);
        ItemOffset.transform.localPosition = position;
    }

    /// <summary>
    /// 计算点击位置射线射出来与地面的交叉点
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    Vector3 CalculatePoint(Vector2 point)
    {
        Ray ray = Camera.main.ScreenPointToRay(point);
        float y = 0;
        float t = (y - ray.origin.y) / ray.direction.y;
        float x = ray.origin.x + t * ray.direction.x;
        float z = ray.origin.z + t * ray.direction.z;

        return new Vector3(x, 30f, z);
    }
    //旋转矩阵
    Vector2 RotationMatrix(Vector2 v, float angle)
    {
        float x = v.x;
        float y = v.y;

        var ss = Math.Sin(Math.PI * angle / 180);
        var cc = Math.Cos(Math.PI * angle / 180);

        var nx = x * cc + y * ss;
        var ny = x * (-ss) + y * cc;

        return new Vector2((float)nx, (float)ny);
    }
    /// <summary>
    /// Walks back from target along the transform's backward direction to the transform's current
    /// height. A camera placed there with the same rotation has target on its view axis.
    /// </summary>
    public static Vector3 SetObjFocus(Transform Camera, Vector3 target)
    {
        Vector3 forward = Camera.rotation * Vector3.back;
        forward *= (Camera.position - target).y / forward.y;
        forward += target;
        return forward;
    }

    /// <summary>
    /// Clamps through the property setters; Ypos goes last, and its range depends on this
    /// transform's current x, not target.x.
    /// </summary>
    public Vector3 ScopeQualified(Vector3 target)
    {
        Xpos = target.x;
       
        Zpos = target.z;
        Ypos = target.y;
        return new Vector3(Xpos, Ypos, Zpos);
    }

    /// <summary>
    /// Converts a screen-space drag into a new position; e.g. point.y = 100 lowers z by 7 and y by
    /// about 0.127.
    /// </summary>
    Vector3 GetPoint(Vector2 point)
    {
        Zpos= base.transform.position.z - point.y * MovSpeed;
        Xpos= base.transform.position.x - point.x * MovSpeed;
        Ypos = base.transform.position.y - point.y * MovSpeed / 1100f * 20f;
        return new Vector3(Xpos, Ypos, Zpos);
    }

    /// <summary>
    /// 判断一个点在向量的左边还右边
    /// </summary>
    /// <param name="startPoint"></param>
    /// <param name="endPoint"></param>
    /// <param name="point"></param>
    /// <returns></returns>
    public bool PointOnRightSideOfVector(Vector2 startPoint, Vector2 endPoint, Vector2 point)
    {
        Vector2 v1 = endPoint - startPoint;
        Vector2 v2 = point - startPoint;
        return ((v1.x * v2.y) - (v1.y * v2.x)) <= 0;
    }
    public Vector2 PointToVector2(Vector2 startPoint, Vector2 endPoint, Vector2 point)
    {
        float x1 = point.x;
        float y1 = point.y;
        float x2 = startPoint.x;
        float y2 = startPoint.y;
        float x3 = endPoint.x;
        float y3 = endPoint.y;
        float px = startPoint.x - endPoint.x;
        float py = startPoint.y - endPoint.y;

        Vector2 _resultPos = Vector2.zero;

        // Projects point onto the line through startPoint and endPoint; coinciding endpoints
        // make the denominator zero.
        _resultPos.x = (x1 * px * px + y1 * py * px - (y3 * x2 - y2 * x3) * py) / (py * py + px * px);
        _resultPos.y = (y1 * py * py + x1 * py * px + (y3 * x2 - y2 * x3) * px) / (py * py + px * px);
        return _resultPos;
    }
    public Vector2 IgnoreYAxis(Vector3 vector3)
    {
        return new Vector2(vector3.x, vector3.z);
    }
    /// <summary>
    /// The corners run so that the rectangle's inside lies to the right of each edge. pos is
    /// projected onto each edge it lies outside of, in order; at the second such edge it is set to
    /// that edge's end corner instead. y is kept.
    /// </summary>
    Vector3 GetLimitPoint(Vector3 pos)
    {
        float xMin = -40;
        float xMax = 48;
        float yMin = -50;
        float yMax = 20;



        Vector2 _Min_YPos = new Vector2(xMin, yMin);
        Vector2 _Max_YPos = new Vector2(xMin, yMax);
        Vector2 _Max_XPos = new Vector2(xMax, yMax);
        Vector2 _Min_XPos = new Vector2(xMax, yMin);

        List<Vector2> _list = new List<Vector2>();
        _list.Add(_Min_YPos);
        _list.Add(_Max_YPos);
        _list.Add(_Max_XPos);
        _list.Add(_Min_XPos);
        var outCount = 0;
        for (int i = 0; i < _list.Count; i++)
        {
            bool _right = PointOnRightSideOfVector(_list[i], _list[i + 1 == _list.Count ? 0 : i + 1], IgnoreYAxis(pos));
            if (_right == false)
            {
                outCount++;
                Vector2 resultPos = PointToVector2(_list[i], _list[i + 1 == _list.Count ? 0 : i + 1],
                    IgnoreYAxis(pos));
                pos.x = resultPos.x;
                pos.z = resultPos.y;
                if (outCount == 2)
                {
                    var v2Pos = _list[i + 1 == _list.Count ? 0 : i + 1];
                    pos.x = v2Pos.x;
                    pos.z = v2Pos.y;
                    break;
                }
            }
        }

        return pos;
    }
    /// <summary>
    /// Moves along the backward direction by dis, shortened so y stays within ymin..ymax from the
    /// last Ypos set; e.g. y 20, ymax 25 and a 10-unit rise scale the step by 0.5.
    /// </summary>
    Vector3 GetPoint(float dis)
    {
        if (base.transform.position.y == ymax && dis > 0 || base.transform.position.y == ymin && dis < 0)
        {
            return base.transform.position;
        }
        Vector3 v3 = (base.transform.rotation * Vector3.back) * dis;

        if (v3.y > 0)
        {
            if (ymax - base.transform.position.y < v3.y)
            {
                v3 *= (ymax - base.transform.position.y) / v3.y;
            }
        }

        if (v3.y < 0)
        {
            if (base.transform.position.y - ymin < -v3.y)
            {
                v3 *= (base.transform.position.y - ymin) / -v3.y;
            }
        }
        Zpos= base.transform.position.z + v3.z;
        Xpos  = base.transform.position.x + v3.x;
        Ypos = base.transform.position.y + v3.y;
        return new Vector3(Xpos, Ypos, Zpos);
    }
    /// <summary>
    /// 当前触点是否位于一个UI之上
    /// </summary>
    public static bool IsPointerOverUIObject()
    {
        if (EventSystem.current == null)
        {
            return false;
        }
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        return results.Count > 0;
    }
    float zPos;

    /// <summary>
    ///  点击地图建筑模型  
    /// </summary>
    /// <param name="obj"></param>
    private void ClickOnBuild(GameObject obj)
    {
        if (obj.transform.parent.name == "BuildingLocation")
        {
            IsAllowToMove = false;
            Vector3 target = Instance.ScopeQualified(SetObjFocus(base.transform, obj.transform.position));
            float dis = BuildData.SetMoveTime(base.transform.position, target);
            base.transform.DOMove(target, dis).OnComplete(() => {
                IsAllowToMove = true;
                BuildData.OnClickCallBackLua(System.Int32.Parse((obj.transform.name).Substring(9)));
            });
        }
    }
    /// <summary>
    /// 点击地图飞机模型 弃用
    /// </summary>
    /// <param name="obj"></param>
    private void ClickOnAir(GameObject obj)
    {
        if (obj.transform.parent.name == "AIR")
        {
            int num = 0;
            switch (obj.transform.name)
            {
                case "OrdinaryPlayer":
                    num = 2611;
                    break;
                case "VipPlayer":
                    num = 2635;
                    break;
                case "BianconerPlayer":
                    num = 2612;
                    break;
                default:
                    break;
            }
            ///飞机离开动画
            BuildData.OnAirCall(num);
        }
    }
    /// <summary>
    /// 点击探索地块的点击事件
    /// </summary>
    /// <param name="obj"></param>
    private void ClickOnPlot(GameObject obj)
    {
        if (obj.transform.parent.name != "PlotUnlock")
        {
            return;
        }

        if (!CsharpCallLuaMgr.instance.CallPlotClickEnd(System.Int32.Parse(obj.name)))
        {
            return;
        }
        
        

        //地块解锁 先拉镜头移动  移动结束后 出 cell 可不可以解锁的面板
        Vector3 target = Instance.ScopeQualified(SetObjFocus(base.transform, obj.transform.position));
        float dis = BuildData.SetMoveTime(base.transform.position, target);
        base.transform.DOMove(target, dis).OnComplete(() =>
        {
            BuildData.OnClickCallBackLua(System.Int32.Parse(obj.name));
        });
    }

    /// <summary>
    /// 关闭或开启SLG摄像机
    /// </summary>
    /// <param name="enble"></param>
    public static void CameranEnble(bool enble)
    {
        UIFollow.isPause = !enble;
        GameObject obj = GameObject.Find("MainCamera");
        if (obj != null && obj.GetComponent<Camera>() != null)
        {
            obj.GetComponent<Camera>().enabled = enble;
        }
    }

    /// <summary>
    /// Both branches move Camera.main, but the first-time focus point is computed from this
    /// component's transform.
    /// </summary>
    public void CameraPosInit()
    {
        if (LoginPos)
        {
            Camera.main.transform.position =
            MainSceneCD.Instance.ScopeQualified(
            MainSceneCD.SetObjFocus(transform, BuildData.GetbuidData(1001).position));
            LoginPos = false;
        }
        else
        {
            Camera.main.transform.position =
           CamerPos;
        }

    }

    /// <summary>
    /// Subscribed in Start and removed in OnDestroy; the main panel event switches the scene camera
    /// off.
    /// </summary>
    public void OnEvent(GameEvent e)
    {
        int eventType = e.GetEventType();
        switch (eventType)
        {
            case MainPanelOnEvent:
                CameranEnble(false);
                break;
            default:
                break;
        }
    }
}
