// Issue 6: scene scripts run as in Unity: a test builds the objects a script looks up, feeds touches and steps frames;
// Lua is the real LuaSvr state that BuildData and CsharpCallLuaMgr call.
using System.Collections;
using globalDefine;
using SLua;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SceneTests : GameTest
{
    const TouchPhase B = TouchPhase.Began, M = TouchPhase.Moved, E = TouchPhase.Ended;

    static Touch T(float x, float y, TouchPhase p, int id = 0) { return new Touch { position = new Vector2(x, y), phase = p, fingerId = id }; }
    static void Frame(params Touch[] t) { Input.SetTouches(t); EngineHost.Step(); }
    static void Drag(float x, float y, float x1, float y1) { Frame(T(x, y, B)); Frame(T(x1, y1, M)); }
    static void Pinch(float gap, TouchPhase p = M) { Frame(T(568 - gap / 2, 320, p), T(568 + gap / 2, 320, p, 1)); }
    static float Fov { get { return Camera.main.fieldOfView; } }
    static void Near(Vector3 want, Vector3 got, float eps = 0.01f) { Assert.True((want - got).magnitude < eps, want + " != " + got); }
    static Vector3 Ground(float x, float y) { var r = Camera.main.ScreenPointToRay(new Vector2(x, y)); return r.GetPoint(-r.origin.y / r.direction.y); }

    static Camera Cam(Vector3 pos, float pitch = 45, Transform parent = null)
    {
        var go = new GameObject("MainCamera") { tag = "MainCamera" };
        go.transform.SetParent(parent, false);
        go.transform.localPosition = pos;
        go.transform.localRotation = Quaternion.Euler(pitch, 0, 0);
        return go.AddComponent<Camera>();
    }

    static Transform Box(string parent, string name, Vector3 pos)
    {
        var b = new GameObject(name);
        b.transform.SetParent((GameObject.Find(parent) ?? new GameObject(parent)).transform);
        b.transform.position = pos;
        b.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        return b.transform;
    }

    // The main base: camera at (10,30,-30) looking 45 degrees down, Lua callbacks recording what they get.
    static MainSceneCD Main()
    {
        new LuaSvr();
        Lua("drags = 0 function MainDragCallback() drags = drags + 1 end function ReMainDragCallback() released = true end " +
            "function OnClickCallBackLua(id) clicked = id end function CallPlotClickEnd(id) return allow end");
        var cd = Cam(new Vector3(10, 30, -30)).gameObject.AddComponent<MainSceneCD>();
        cd.ItemOffset = new GameObject("ItemOffset").transform;
        EngineHost.Step();
        return cd;
    }

    [Fact]
    public void SceneLoaderLoadsScenesForLua()
    {
        new LuaSvr().init(null, () => { });
        Lua("SceneLoader.LuaInstance():SyncLoadScene('Main', function() synced = true end)");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        EngineHost.Run(0.4f); Assert.Null(G("synced"));
        EngineHost.Run(0.2f); Assert.Equal(true, G("synced"));
        Lua("SceneLoader.LuaInstance():AsyncLoadScene('World', function(op) loading = op end)");
        var op = Assert.IsType<AsyncOperation>(G("loading"));
        EngineHost.Step(); Assert.True(op.isDone); Assert.Equal("World", SceneManager.GetActiveScene().name);
    }

    static void Send(int id, params object[] args)
    {
        var e = new GameEvent();
        e.SetParamData(new ArrayList(args));
        FightManager.GetInstance().EventMgr.SendEvent(id, e);
    }

    [Fact]
    public void LauncherSceneShowsTheTipOfEachLauncherEvent()
    {
        var text = new GameObject("Text").AddComponent<Text>();
        var scene = new GameObject("LauncherScene").AddComponent<LauncherScene>();
        Send(90001, "maps"); Assert.Equal("Loading maps...", text.text);
        Send(90005, "2/3"); Assert.Equal("Loading data 2/3...", text.text);
        Send(90004, "x"); Assert.Equal("Connecting to the server...", text.text);
        Send(90007); Assert.Equal("Loading complete", text.text); Assert.False(text.gameObject.activeSelf);
        Object.Destroy(scene.gameObject); EngineHost.Step();
        Send(90002); Assert.Equal("Loading complete", text.text);
    }

    [Theory]
    [InlineData(512, "512B")]
    [InlineData(1536, "1.5KB")]
    [InlineData(2097152, "2.0MB")]
    public void LoginSceneShowsDownloadSpeedAndFinish(int speed, string shown)
    {
        var tip = new GameObject("Tip").AddComponent<Text>();
        var login = new GameObject("LoginScene").AddComponent<LoginScene>();
        login.TipObj = tip.gameObject;
        var d = DownloadManager.Instance.downloadDelegate;
        Assert.Same(login, d);
        d.DownloadSpeed(speed); Assert.Equal("更新包下载速度 " + shown + "/s", tip.text);
        d.DownloadFinish(); Assert.Equal("恭喜你，下载完成，请开始享受游戏", tip.text);
    }

    [Fact]
    public void MainSceneDragPansOffsetAgainstFingerGlidesAndStaysInBounds()
    {
        var off = Main().ItemOffset;
        var step = (Ground(568, 320) - Ground(568, 300)) * 1.2f;
        Drag(568, 320, 568, 300);
        Near(step, off.localPosition);
        Frame(T(568, 0, M)); // a 300 px jump is ignored
        Near(step, off.localPosition);
        Frame(T(568, 0, E)); Frame();
        EngineHost.Run(3); // glide from 0.5, slowing 0.25/s: 1.2 * sum(0.5 - 0.25 k/30), k = 1..59
        Near(step + Vector3.forward * 17.7f, off.localPosition, 0.05f);
        Assert.Equal(true, G("released"));
        var at = off.localPosition + (Ground(568, 320) - Ground(568, 318)) * 1.2f;
        Drag(568, 320, 568, 318); Frame(T(568, 8, M)); Frame(T(568, 8, E)); EngineHost.Run(1);
        Near(at, off.localPosition); // a 2 px move then an ignored jump: too slow to glide
        Frame(T(100, 600, B));
        for (int i = 1; i <= 40; i++) Frame(T(100 + 25 * i, 600 - 25 * i, M));
        Near(new Vector3(-45, 0, 40), off.localPosition);
        Assert.Equal(new Vector2(4, 0), Camera.main.GetComponent<MainSceneCD>().PointToVector2(Vector2.zero, new Vector2(10, 0), new Vector2(4, 7)));
    }

    [Theory]
    [InlineData(400, 23, 25)]
    [InlineData(-300, 43, 41)]
    public void MainScenePinchZoomsATenthPerPixelAndEasesBack(int spread, float held, float eased)
    {
        Main();
        Pinch(400, B); Pinch(400); Pinch(420);
        Assert.Equal(33f, Fov, 3);
        Pinch(400 + spread); Assert.Equal(held, Fov, 3);
        Frame(); EngineHost.Run(1);
        Assert.InRange(Fov, eased - 0.15f, eased + 0.15f);
    }

    [Theory]
    [InlineData(1f, 1)]
    [InlineData(0.2f, 0)]
    public void MainSceneStillPressOverPointThreeSecondsCallsDragOnce(float hold, int drags)
    {
        Main();
        Frame(T(568, 320, B));
        Input.SetTouches(T(568, 320, TouchPhase.Stationary));
        EngineHost.Run(hold);
        Frame(T(568, 320, E)); Frame(); EngineHost.Run(0.5f);
        Assert.Equal((double)drags, G("drags"));
    }

    [Theory]
    [InlineData("BuildingLocation", "Building_1001", false, 5, 1001)]
    [InlineData("BuildingLocation", "Building_1001", false, 12, 0)]
    [InlineData("PlotUnlock", "7", true, 0, 7)]
    [InlineData("PlotUnlock", "7", false, 0, 0)]
    public void MainSceneTapTweensToClampedFocusThenCallsLua(string parent, string name, bool allow, int travel, int id)
    {
        var cd = Main();
        LuaSvr.mainState["allow"] = allow;
        var p = Camera.main.WorldToScreenPoint(Box(parent, name, new Vector3(32, 0, 10)).position);
        Frame(T(p.x, p.y, B)); Frame(T(p.x, p.y + travel, M)); Frame(T(p.x, p.y + travel, E)); Frame();
        Assert.Equal(parent == "BuildingLocation" && id != 0, !cd.IsAllowToMove);
        EngineHost.Run(1); Assert.Equal(id == 0 ? null : (object)(double)id, G("clicked"));
        Near(id == 0 ? new Vector3(10, 30, -30) : new Vector3(26, 30, -20), cd.transform.position);
        Assert.True(cd.IsAllowToMove);
    }

    [Fact]
    public void MainSceneCameraPosInitCentresOnceAndEvent990005DisablesCamera()
    {
        var cd = Main();
        Box("BuildingLocation", "Building_1001", new Vector3(20, 0, 0));
        MainSceneCD.LoginPos = true;
        MainSceneCD.CamerPos = new Vector3(1, 28, 2);
        cd.CameraPosInit();
        Near(new Vector3(20, 30, -30), cd.transform.position);
        cd.CameraPosInit();
        Near(MainSceneCD.CamerPos, cd.transform.position);
        EventManager.GetInstance().SendEvent(990005);
        Assert.Null(Camera.main);
    }

    // The world map: a rig at (x,0,500) holding the controller, its camera 15 up and 15 back.
    static ViewController World(float x)
    {
        ViewController.UIShow = false;
        var rig = new GameObject("Rig");
        rig.transform.position = new Vector3(x, 0, 500);
        rig.AddComponent<CharacterController>();
        Cam(new Vector3(0, 15, -15), 45, rig.transform);
        var vc = rig.AddComponent<ViewController>();
        EngineHost.Step();
        return vc;
    }

    [Fact]
    public void WorldMapDragPansAndGlides()
    {
        var rig = World(500).transform;
        var step = (Ground(568, 320) - Ground(568, 200)) * 0.8f;
        Drag(568, 320, 568, 200);
        Near(new Vector3(500, 0, 500) + step, rig.position);
        Frame(T(568, 200, E)); Frame();
        EngineHost.Run(3); // glide from 0.8, slowing 0.4/s: 0.8 * sum(0.8 - 0.4 k/30), k = 1..59
        Near(new Vector3(500, 0, 500) + step + step.normalized * 18.88f, rig.position, 0.05f);
        var at = rig.position + (Ground(568, 320) - Ground(568, 318)) * 0.8f;
        Drag(568, 320, 568, 318); Frame(T(568, 8, M)); Frame(T(568, 8, E)); EngineHost.Run(1);
        Near(at, rig.position); // a 2 px move then an ignored jump: too slow to glide
    }

    [Fact]
    public void WorldMapReleaseOutsideMapTweensBackWithInputLocked()
    {
        var vc = World(0.5f);
        Drag(568, 320, 688, 320); Assert.True(vc.transform.position.x < 0);
        Frame(T(688, 320, E)); Frame(); EngineHost.Run(0.25f);
        Assert.False(vc.IsAllowToMove);
        EngineHost.Run(0.3f); Assert.True(vc.IsAllowToMove);
        Near(new Vector3(0, 0, 500), vc.transform.position);
    }

    [Fact]
    public void WorldMapPinchZoomsWithin15To25()
    {
        World(500);
        Pinch(200); Pinch(210); Assert.Equal(18f, Fov, 3);
        Pinch(100); Assert.Equal(25f, Fov, 3);
    }

    [Fact]
    public void WorldMapCameraSwitchAndColliderHitShowGrid()
    {
        var rig = World(500).transform;
        ViewController.CameranEnble(false);
        Assert.True(Camera.main == null && ViewController.UIShow);
        Drag(568, 320, 568, 200); // ignored
        Near(new Vector3(500, 0, 500), rig.position);
        ViewController.CameranEnble(true);
        Assert.True(Camera.main != null && !ViewController.UIShow);
        Box("Walls", "Wall", rig.position + new Vector3(2, 0, 0));
        rig.GetComponent<CharacterController>().Move(new Vector3(1, 0, 0));
        Assert.True(global.showGrid);
        Frame(T(568, 200, E)); Assert.False(global.showGrid);
    }

    static Camera Touchy()
    {
        var cam = Cam(new Vector3(0, 30, -30));
        cam.gameObject.AddComponent<CharacterController>();
        cam.gameObject.AddComponent<TouchController>();
        EngineHost.Step();
        return cam;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TouchControllerPansCameraByFingerOrMouse(bool mouse)
    {
        var cam = Touchy();
        var want = cam.transform.position + Ground(568, 300) - Ground(568, 320);
        if (!mouse) Drag(568, 320, 568, 300);
        else
        {
            Input.mousePosition = new Vector3(568, 320, 0); Input.SetMouseButton(0, true); EngineHost.Step();
            Input.mousePosition = new Vector3(568, 300, 0); EngineHost.Step();
        }
        Near(want, cam.transform.position);
    }

    [Fact]
    public void TouchControllerPinchAndWheelZoom()
    {
        Touchy();
        Pinch(200); Pinch(225); Assert.Equal(55f, Fov, 3);
        Pinch(400); Assert.Equal(50f, Fov, 3);
        Input.SetTouches();
        Input.SetAxis("Mouse ScrollWheel", -1);
        EngineHost.Run(1); Assert.Equal(60f, Fov);
        Input.SetAxis("Mouse ScrollWheel", 1);
        EngineHost.Run(1); Assert.Equal(50f, Fov);
    }

    [Theory]
    [InlineData(0, 1, 9)]
    [InlineData(1, 5, 1)]
    [InlineData(1, 1, 2)]
    [InlineData(1, 0, 3)]
    [InlineData(0, -1, 5)]
    [InlineData(-1, 0, 7)]
    [InlineData(-1, 1, 8)]
    public void ArmyToWardGivesTheScreenFacing(int dx, int dz, int facing)
    {
        Cam(new Vector3(0, 30, -50), 90);
        Assert.Equal(facing, WorldArmy.ArmyToWard(new Vector3(dx, 0, dz), Vector3.zero));
    }

    [Fact]
    public void SetFrameAniToWardWritesFacingIntoUv2OfRegisteredMesh()
    {
        var go = new GameObject("Army");
        var shared = new Mesh { vertices = new Vector3[4] };
        go.AddComponent<MeshFilter>().sharedMesh = shared;
        WorldArmy.SetFrameAniToWard(Singleton<ObjectIndexManager>.Instance.AddGameObject(go), 6);
        var uv2 = go.GetComponent<MeshFilter>().mesh.uv2;
        Assert.Equal(4, uv2.Length);
        Assert.All(uv2, uv => Assert.Equal(new Vector2(6, 6), uv));
        Assert.Empty(shared.uv2);
        Near(new Vector3(0.5f, -0.7071f, 0.5f), WorldArmy.PointRotate(Vector3.forward));
    }

    [Theory]
    [InlineData(1, 0, 2)]
    [InlineData(1, 1, 3)]
    [InlineData(0, 1, 4)]
    [InlineData(0, -1, 8)]
    public void SetMoveDirectionWritesAtlasRow(int dx, int dz, int row)
    {
        var go = new GameObject("Army");
        var mat = new Material(Shader.Find("Army"));
        mat.SetFloat("_Row", 0);
        go.AddComponent<MeshRenderer>().sharedMaterial = mat;
        go.AddComponent<WorldArmyMove>().SetMoveDirection(new Vector3(5, 0, 5), new Vector3(5 + dx, 0, 5 + dz));
        Assert.Equal(row, go.GetComponent<Renderer>().material.GetFloat("_Row"));
        Assert.Equal(0, mat.GetFloat("_Row"));
    }

    [Fact]
    public void UIFollowKeepsLabelParentOverBuildingUntilEmpty()
    {
        UIFollow.isPause = false;
        var root = new GameObject("UIROOT").transform;
        root.SetParent(new GameObject("UINode(Clone)").transform);
        var ui = new GameObject("UICamera").AddComponent<Camera>();
        Cam(new Vector3(0, 30, -30));
        var follow = new GameObject("F1").AddComponent<UIFollow>();
        new GameObject("F2").AddComponent<UIFollow>();
        Assert.Equal(1, root.childCount);
        var buildRoot = root.GetChild(0);
        Assert.Equal(-10, buildRoot.GetComponent<Canvas>().sortingOrder);
        var label = follow.FindParent("Building_1001");
        Assert.Equal("Building_1001_uifollow", label.name);
        Assert.Same(buildRoot, label.transform.parent);
        Assert.Same(label, follow.FindParent("Building_1001"));
        new GameObject("Name").transform.SetParent(label.transform);
        follow.BuildPoint = Box("BuildingLocation", "Building_1001", new Vector3(5, 0, 10));
        EngineHost.Step();
        var s = Camera.main.WorldToScreenPoint(follow.BuildPoint.position);
        Near(ui.ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, 100)), label.transform.position, 0.06f);
        Object.Destroy(label.transform.GetChild(0).gameObject);
        EngineHost.Step(); EngineHost.Step(); Assert.False(follow.enabled);
    }

    static Transform Plots()
    {
        var plots = new GameObject("Plots").transform;
        foreach (var id in new[] { "7", "8" })
        {
            var fog = new GameObject(id).transform;
            fog.SetParent(plots);
            new GameObject("Lock").transform.SetParent(fog);
            new GameObject("Flag").transform.SetParent(fog);
        }
        plots.gameObject.AddComponent<PlotsData>();
        return plots;
    }

    [Fact]
    public void PlotsDataUnlocksLocksAndAnimatesFogByBlockId()
    {
        var plots = Plots();
        GameObject fog = plots.Find("7").gameObject, other = plots.Find("8").gameObject;
        PlotsData.UnlockBlock(7); Assert.False(fog.activeSelf); Assert.True(other.activeSelf);
        PlotsData.LockBlock(7); Assert.True(fog.activeSelf);
        PlotsData.UnlockBlockAnimation(7);
        Assert.False(fog.transform.Find("Lock").gameObject.activeSelf || fog.transform.Find("Flag").gameObject.activeSelf);
        EngineHost.Run(1.5f); Assert.True(fog.activeSelf);
        EngineHost.Run(1f); Assert.False(fog.activeSelf);
    }

    [Theory]
    [InlineData(0, true, true, false)]
    [InlineData(1, true, false, true)]
    [InlineData(2, false, false, false)]
    public void ShowLockPicksFlagAndLockByFogType(int fogType, bool flag, bool flagOn, bool lockOn)
    {
        var fog = Plots().Find("7");
        PlotsData.ShowLock(7, flag, fogType);
        Assert.Equal(flagOn, fog.Find("Flag").gameObject.activeSelf);
        Assert.Equal(lockOn, fog.Find("Lock").gameObject.activeSelf);
    }
}
