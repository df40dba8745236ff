/*
 * Moves this object's CharacterController across the ground plane y = 0 by dragging, and zooms
 * Camera.main's field of view between 50 and 60. A one-finger touch in Update and a mouse drag in
 * OnGUI both turn screen points into ground points with GetPoint and move the controller by their
 * difference. A two-finger pinch and the scroll wheel both change the field of view. lastMousePos
 * is shared by the touch and mouse paths.
 */
using UnityEngine;
using SLua;

public class TouchController : MonoBehaviour {

    /// <summary>
    /// Set in Start and used without null checks, so this object needs a CharacterController.
    /// </summary>
    private CharacterController controller = null;

    private Vector2 lastMousePos = Vector2.zero;
    private Vector2 NewMousePos = Vector2.zero;

    /// <summary>
    /// lastDis is the finger distance at the previous pinch step; _scaleflag marks that it belongs
    /// to the current pinch.
    /// </summary>
    private float lastDis;
    private bool _scaleflag = false;
    private bool _moved = false;
    private bool showGridFlag = false;

    //使用滚轮进行缩放的最大最小值（透视相机的FIELD OF VIEW）  
    float maxFieldOfView = 60f;
    float minFieldOfView = 50f;

    // Use this for initialization
    void Start () {
        controller = GetComponent<CharacterController>();
    }
	
	// Update is called once per frame
	void Update () {

	    if(Input.touchCount == 0)
	    {
            // Lifting all fingers makes the next pinch start from its own distance.
            _scaleflag = false;
	    }   

        //任何平台触摸都是使用Input.touches 
        if (Input.touchCount == 1)     //单点触摸进行移动  
        {
            Touch t = Input.GetTouch(0);
            if (t.phase == TouchPhase.Began)
            {
                lastMousePos = t.position;
            }
            else if (t.phase == TouchPhase.Moved)
            {
                NewMousePos = t.position;

                Vector3 oldPoint = this.GetPoint(lastMousePos);
                Vector3 newPoint = this.GetPoint(NewMousePos);
                // Move(-dir) equals newPoint minus oldPoint, so the object follows the pointer's
                // ground point: moving from (0,0,0) to (2,0,1) gives Move(2,0,1).
                Vector3 dir = oldPoint - newPoint;
                //  直接使用触点坐标。表现效果跟鼠标移动完全相同，这样做很好！  
                //如果是在电脑上，那么鼠标点击事实上只会返回(0,0).而不会是屏幕坐标。所以在这里把触点坐标作为拖动的起始坐标是最好了。  

                controller.Move(-dir);

                lastMousePos = NewMousePos;
            }
        }
        else if (Input.touchCount > 1)  //双点触摸进行缩放  
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                Touch oneTouch = Input.GetTouch(0);
                Touch twoTouch = Input.GetTouch(1);

                float dis = Vector2.Distance(oneTouch.position, twoTouch.position);

                if (!_scaleflag)
                {
                    // The first moved frame of a pinch records its distance, so it yields no
                    // change instead of a jump.
                    lastDis = dis;
                    _scaleflag = true;
                }

                float scaleValue = dis - lastDis;
                lastDis = dis;

                //缩放办法1：
                float fieldOfView = Camera.main.fieldOfView;
                // Spreading the fingers 10 px lowers the FOV by 2, zooming in; the clamp keeps it
                // within 50 to 60.
                fieldOfView -= scaleValue * 0.2f;
                fieldOfView = Mathf.Clamp(fieldOfView, minFieldOfView, maxFieldOfView);
                Camera.main.fieldOfView = fieldOfView;



            }
        }
	}

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        print("OnControllerColliderHit");

        // Any controller collision sets showGridFlag; the next mouse-up in OnGUI clears it.
        if (!showGridFlag)
        {
            showGridFlag = true;
        }
    }

    void OnDestroy()
    {
        print("ViewController Script was destroyed");
    }

    public void DragEvent()
    {
    }

    void OnGUI()
    {
        //获取鼠标起始坐标
        if (Event.current.type == EventType.MouseDown)
        {
            lastMousePos = Input.mousePosition;
        }

        if (Event.current.type == EventType.MouseUp && showGridFlag)
        {
            showGridFlag = false;
        }

        //计算鼠标每帧方向
        if (Event.current.type == EventType.MouseDrag)
        {
            NewMousePos = Input.mousePosition;
            // Same ground-plane drag as one-finger touch, driven by the mouse position.
            Vector3 oldPoint = this.GetPoint(lastMousePos);
            Vector3 newPoint = this.GetPoint(NewMousePos);
            Vector3 dir = oldPoint - newPoint;
            controller.Move(-dir);

            lastMousePos = NewMousePos;
        }


        //向后移动镜头（目前近大远小的视觉差计算在非透视投影下减少场景的Scale）
        // OnGUI runs once per GUI event; the wheel is read at the one Repaint of each frame.
        if (Event.current.type == EventType.Repaint && Input.GetAxis("Mouse ScrollWheel") < 0)
        {
            // The wheel moves the FOV in steps of 1 while it is inside 50..60; a FOV between whole
            // numbers can pass a bound by less than 1.
            if (Camera.main.fieldOfView < maxFieldOfView)
            {
                Camera.main.fieldOfView += 1;
            }
        }
        //向前移动镜头（目前近大远小的视觉差计算在非透视投影下场景放大）
        if (Event.current.type == EventType.Repaint && Input.GetAxis("Mouse ScrollWheel") > 0)
        {
            if (Camera.main.fieldOfView > minFieldOfView)
            {
                Camera.main.fieldOfView -= 1;
            }
        }        
    }

    /// <summary>
    /// Intersects the ray through the screen point with y = 0 using t = -origin.y / direction.y:
    /// origin (0,10,0) and direction (0,-0.5,0.5) give t = 20 and point (0,0,10). A ray with
    /// direction.y of 0 divides by zero.
    /// </summary>
    private Vector3 GetPoint(Vector2 point)
    {
        // 创建从摄像机到屏幕的射线。（因为此时的摄像机以及是调整好俯视的角度了！）  
        Ray ray = Camera.main.ScreenPointToRay(point);
        // 我们要得到XZ平面上的点坐标，因此射线的Y设置为0  
        float t = (0f - ray.origin.y) / ray.direction.y;
        // x = x1 + (x2 - x1) * t  
        float x = ray.origin.x + t * ray.direction.x;
        // z = z1 + (z2 - z1) * t  
        float z = ray.origin.z + t * ray.direction.z;
        return new Vector3(x, 0.0f, z);
    }

    private void JudgeClickBuildingNO(int build_no)
    {
        LuaState state = AppEngine.LuaInstance().GetLuaState();
        // Runs a Lua call with the building number passed as a quoted string, so 12 becomes "12".
        string luaStr = string.Format("gModuleMgr.sharedMgr( \"SceneManager\" ):tapOnMainSceneBuilding(\"{0}\")", build_no);
        state.doString(luaStr);
    }

    public static void MoveToBuildNO(int build_no)
    {

    }
}
