// Issue #7: hero show, fight actor renderers, zombie waves, the animation test scenes and AutoDestruction, on prefabs
// served from a bundle through AssetManager and ResourcePoolManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using FSG.MeshAnimator;
using SLua;
using UnityEngine;
using Xunit;

public class ActorTests : GameTest
{
    const string Points = "m_head m_hurt m_foot m_effectBegin m_leftHand m_rightHand m_primaryWeapon m_secondWeapon m_prefabChest m_prefabHead m_prefabHurt m_hud m_easyShadow m_gameScale";
    static string Actor(string comp) => "A : " + comp + " m_animator=@m_gameScale/Body " + string.Join(" ", Points.Split(' ').Select(p => p + "=@" + p))
        + string.Concat(Points.Split(' ').Select(p => "\n  " + p)) + "\n    Body : Animator ; MeshAnimator ; SkinnedMeshRenderer material=Skin ; LODSwitcher";
    static string Hero(string id) => id + "_show : Animator runtimeAnimatorController=[Idle,Show,Skill]\n  body : SkinnedMeshRenderer material=Skin";
    static readonly Dictionary<string, string> Content = new Dictionary<string, string>
    {
        ["1001.prefab"] = Actor("ActorRendererMesh m_meshAnimator=@m_gameScale/Body"),
        ["1002.prefab"] = Actor("ActorRendererSequnce m_modelID=7"),
        ["9001.prefab"] = "fx : Effect",
        ["9002.prefab"] = "bar : ActorBloodBar",
        ["9003.prefab"] = "fx : Effect m_destroyTime=5",
        ["8001.prefab"] = "AD : AutoDestruction delayTime=0.5",
        ["5001.prefab"] = "Z : ZombieAttack easyShadow=@S\n  Body : MeshAnimator ; MeshRenderer material=Zom\n  S",
        ["919503070.prefab"] = "Blood",
        ["Spawner.prefab"] = "Spawner : ZombieSpawn zombieIds=[5001] gatlingFx=@Fx\n  Points\n    P1\n  Fx",
        ["Dissolve.mat"] = "_DissolveValue=1",
        ["10000_show.prefab"] = Hero("10000"),
        ["10002_show.prefab"] = Hero("10002"),
        ["EF_10000_show.prefab"] = "EF_10000_show",
        ["EF_10002_show.prefab"] = "EF_10002_show",
        ["FxA.prefab"] = "FxA",
        ["FxB.prefab"] = "FxB",
        ["Stage.prefab"] = "Stage : EffectsNode\n  EF_10000_show\n  FxA\n  FxB",
        ["Scene.prefab"] = "Scene\n  Canvas : HeroAnimationTest hero=@Hero ; AnimationObjects objs=[@A,@B]\n  Hero : Animator\n  A : Animator\n  B : Animator\n  Btn : ButtonClick ; ButtonClick2",
    };
    static readonly LuaState Lua = new LuaState();

    public ActorTests()
    {
        string res = Path.Combine(DataDir, "res");
        Directory.CreateDirectory(res);
        using (var zip = ZipFile.Open(Path.Combine(res, "actors"), ZipArchiveMode.Create))
            foreach (var a in Content)
                using (var w = new StreamWriter(zip.CreateEntry(a.Key).Open())) w.Write(a.Value);
        File.WriteAllText(Path.Combine(res, "manifest"), "actors " + string.Join(" ", Content.Keys));
        CSingletonMonoBehaviour<AssetBundleManager>.Instance.InitManifest();
        ResourcePoolManager.GetInstance().Initialize();
        GlobalValue.BattleType = GameEnum.BattleType.Unkonwn;
    }

    static GameObject Spawn(int id) => ResourcePoolManager.GetInstance().SpawnResourceSynchronous(id);
    static LuaFunction Fn(string v) => (LuaFunction)Lua.doString(v + " = 0 return function() " + v + " = " + v + " + 1 end");
    static int Calls(string v) => (int)(double)Lua[v];
    static Camera Cam(string name, Vector3 pos) { var c = new GameObject(name).AddComponent<Camera>(); c.transform.position = pos; return c; }
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, "expected " + expected + ", got " + actual);
    static void Sim(Func<bool> done) { for (int i = 0; i < 900 && !done(); i++) EngineHost.Step(); Assert.True(done()); }   // up to 30 simulated s
    static void Quality(GameQualitySetting q) => UserDefault.getInstance().setIntegerForKey("GameQualitySetting", (int)q);

    [Fact]
    public void HeroSwitchDissolvesTheShownHeroThenShowsTheNewOneWithItsEffects()
    {
        EffectsDataCtrl.EffectsData.Clear();
        EffectsDataCtrl.EffectsData["10002"] = new List<string> { "FxA-1", "FxB-2" };
        var stage = AssetManager.LoadPrefab("Stage.prefab").transform;
        var show = new GameObject("HeroShow").AddComponent<HeroShow>();
        show.HeroSwitch("10002", Fn("a"));
        EngineHost.Run(0.1f);
        var first = show.transform.GetChild(0).gameObject;
        Assert.Equal(("10002_show(Clone)", 10, "Show", 1), (first.name, first.layer, first.GetComponent<Animator>().currentState, Calls("a")));

        show.HeroSwitch("77777", Fn("b"));   // not in HeroHave: the 10000 model and effects
        show.HeroSwitch("10003", Fn("c"));   // during the dissolve: only the callback
        EngineHost.Run(0.5f);
        Assert.Same(show._dissolveMat, first.GetComponentInChildren<SkinnedMeshRenderer>().material);
        Assert.InRange(show._dissolveMat.GetFloat("_DissolveValue"), 0.05f, 0.95f);
        Assert.Equal((1, 1), (Calls("b"), Calls("c")));
        EngineHost.Run(0.6f);
        Assert.True(first == null);
        var hero = show.transform.GetChild(0).gameObject;
        Assert.Equal(("10000_show(Clone)", 10, "Show"), (hero.name, hero.layer, hero.GetComponent<Animator>().currentState));
        Assert.True(stage.Find("EF_10000_show").GetChild(0).gameObject.activeSelf);

        show.HeroSwitch("77777", Fn("d"));   // the same hero: only the callback
        EngineHost.Run(0.1f);
        Assert.Equal(1, Calls("d"));
        Assert.Same(hero, show.transform.GetChild(0).gameObject);

        Input.mousePosition = new Vector3(100, 50, 0);
        Input.SetMouseButton(0, true);
        EngineHost.Step();
        Input.mousePosition = new Vector3(130, 60, 0);
        EngineHost.Step();
        Assert.Equal(330f, hero.transform.eulerAngles.y, 2);

        show.HeroSwitch("10002", null);   // a hero listed in EffectsDataCtrl gets each listed effect
        EngineHost.Run(1.1f);
        Assert.Equal("FxA(Clone),FxB(Clone)", stage.Find("FxA").GetChild(0).name + "," + stage.Find("FxB").GetChild(0).name);
        HeroShow.PlayAnimationChip(Singleton<ObjectIndexManager>.Instance.AddGameObject(show.transform.GetChild(0).gameObject), "sKILL");
        Assert.Equal("Skill", show.transform.GetChild(0).GetComponent<Animator>().currentState);
    }

    [Theory]
    [InlineData("ShowCamera", 8, false, true)]
    [InlineData("ShowCamera", 0, false, false)]
    [InlineData("ShowCamera", 8, true, false)]
    [InlineData("MainCamera", 8, false, false)]
    public void ShowcaseActorTurnsAndCallsBackOnlyForATouchStartingOnItsOwnCharacterCollider(string camera, int layer, bool blocked, bool works)
    {
        Cam(camera, new Vector3(0, 0, -10));
        var go = new GameObject("actor") { layer = layer };
        go.AddComponent<BoxCollider>();
        if (blocked) { var b = new GameObject("other") { layer = 8 }; b.AddComponent<BoxCollider>(); b.transform.position = new Vector3(0, 0, -2); }
        var ui = go.AddComponent<ActorRendererUI>();
        ActorRendererUI.ISENABLERAYCAST = true;
        ui.ResetRaycast(true, true);
        ui.ReSetCallBack(Fn("ui"));
        Input.SetAxis("Mouse X", 2);
        foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended })
        {
            Input.SetTouches(new Touch { position = new Vector2(568, 320), phase = phase });
            EngineHost.Step();
        }
        Assert.Equal((works ? 1 : 0, works ? 288f : 0f), (Calls("ui"), (float)Math.Round(go.transform.eulerAngles.y, 2) % 360));
        Assert.Equal(camera == "ShowCamera", ui.m_isCheck);
    }

    [Theory]
    [InlineData(0, "m_head")]
    [InlineData(1, "m_hurt")]
    [InlineData(2, "m_foot")]
    [InlineData(3, "FightGroup")]
    [InlineData(4, "m_effectBegin")]
    [InlineData(5, "m_leftHand")]
    [InlineData(6, "m_rightHand")]
    [InlineData(7, "m_primaryWeapon")]
    [InlineData(8, "m_secondWeapon")]
    [InlineData(9, "m_prefabChest")]
    [InlineData(10, "m_prefabHead")]
    [InlineData(11, "m_hurt")]
    [InlineData(12, "FightBack")]
    [InlineData(13, "m_prefabHurt")]
    [InlineData(14, "A(Clone)")]
    [InlineData(3, "EffectBack", GameEnum.BattleType.LordBattle)]
    [InlineData(1, "A(Clone)", GameEnum.BattleType.HeroBattle, true)]
    [InlineData(11, "A(Clone)", GameEnum.BattleType.HeroBattle, true)]
    public void AddEffectAttachesAtEachPosition(int pos, string parent, GameEnum.BattleType battle = GameEnum.BattleType.HeroBattle, bool noHurt = false)
    {
        GlobalValue.BattleType = battle;
        FightSceneManager.GetInstance().m_fightBack = new GameObject("FightBack");
        FightLordSceneManager.GetInstance().m_effectBack = new GameObject("EffectBack").transform;
        var r = Spawn(1001).GetComponent<ActorRendererBase>();
        r.transform.position = new Vector3(1, 0, 2);
        r.transform.rotation = Quaternion.Euler(0, 90, 0);
        r.m_prefabHurt.localPosition = new Vector3(0, 0, 2);
        if (noHurt) r.m_hurt = null;
        var fx = Spawn(9001).transform;
        fx.localPosition = new Vector3(5, 5, 5);
        fx.localScale = Vector3.one * 3;
        r.AddEffect(pos, fx.GetComponent<Effect>());
        Assert.Equal(parent, fx.parent.name);
        Near(pos == 3 ? new Vector3(1, 0, 2) : pos == 12 ? new Vector3(3, 0, 2) : Vector3.zero, fx.localPosition);
        Near(Vector3.one, fx.localScale);
        Assert.True((pos == 3 ? Quaternion.Euler(0, 90, 0) : Quaternion.identity) == fx.localRotation);
    }

    [Fact]
    public void DestroyByOtherPoolsEffectsAndBloodBarOnceAndParksTheActorInShow()
    {
        var r = Spawn(1001).GetComponent<ActorRendererMesh>();
        new ActorBase(r);
        var untimed = r.AddEffect(ActorEffectPos.Head, Spawn(9001).GetComponent<Effect>());
        var timed = r.AddEffect(ActorEffectPos.Hurt, Spawn(9003).GetComponent<Effect>());
        r.RemoveAllEffectResource(false);
        Assert.Equal((true, false), (untimed.gameObject.activeSelf, timed.gameObject.activeSelf));
        r.RemoveAllEffectResource(true);
        Assert.False(untimed.gameObject.activeSelf);

        r.AddEffect(ActorEffectPos.Head, Spawn(9001).GetComponent<Effect>());
        var bar = Spawn(9002).GetComponent<ActorBloodBar>();
        r.SetBloodBar(bar);
        var hud = new GameObject("hud").AddComponent<FightHUDText>();
        r.SetHUDText(hud);
        r.AddHUDString("-12", FightHUDText.Type.Damage);
        r.SetPosition(new Vector3(3, 0, 0));
        r.DestorByOhter();
        EngineHost.Step();
        Assert.True(hud == null);
        Assert.Equal((false, false, false, 999f, "Show"), (r.gameObject.activeSelf, untimed.gameObject.activeSelf, bar.gameObject.activeSelf, r.transform.localPosition.x, r.m_meshAnimator.currentAnimation));
        Assert.Null(r.GetBloodBar());
        Assert.Equal(new[] { untimed.gameObject, bar.gameObject, r.gameObject }, new[] { Spawn(9001), Spawn(9002), Spawn(1001) });
        Assert.NotSame(r.gameObject, Spawn(1001));
        r.DestorByOhter();   // not respawned: a second teardown does nothing
        Assert.True(r.gameObject.activeSelf);
        r.Respawn();
        r.DestorByOhter();
        Assert.False(r.gameObject.activeSelf);
    }

    [Fact]
    public void ActionNamesRigidBodyAndActionQueue()
    {
        Assert.Equal(",Stand,Move,Hurt,Skill0,Skill1,Skill2,Skill3,Skill4,Dead,Win,Appear,Relive,Skill1Pre,Skill1Loop,Show,Stun",
            string.Join(",", Enum.GetValues<ActionState>().Select(ActorRendererBase.GetActionName)));
        Assert.Equal("Begin,Move,Arrive,Back", string.Join(",", Enum.GetValues<SkillEnum.MoveOrder>().Select(ActorRendererBase.GetMoveActionNameSuffix)));
        var q = new GameObject("q").AddComponent<QueueActor>();
        q.InitRigidBody();
        q.InitRigidBody();
        var rb = Assert.Single(q.gameObject.GetComponents<Rigidbody>());
        Assert.Equal((0.001f, 10000f, 10000f, false, false, RigidbodyConstraints.FreezeRotation), (rb.mass, rb.drag, rb.angularDrag, rb.useGravity, rb.isKinematic, rb.constraints));
        q.PlayActionByQueue("Skill0");
        q.PlayActionByQueue("Win");
        Assert.Equal(2, q.Queued);
        q.PlayAction(ActionState.Stand);
        Assert.Equal(0, q.Queued);
    }

    class QueueActor : ActorRendererBase
    {
        public int Queued => m_actionNameQueue.Count;
        public override bool IsAction(string actionName) => false;
        public override bool IsEnd(string actionName) => false;
    }

    [Theory]
    [InlineData(GameEnum.BattleType.HeroBattle, GameQualitySetting.High, true)]
    [InlineData(GameEnum.BattleType.HeroBattle, GameQualitySetting.Medium, false)]
    [InlineData(GameEnum.BattleType.LordBattle, GameQualitySetting.High, false)]
    public void ShadowShowsOnlyAtHighQualityOutsideLordBattles(GameEnum.BattleType battle, GameQualitySetting quality, bool shown)
    {
        Quality(GameQualitySetting.Low);
        var r = Spawn(1001).GetComponent<ActorRendererBase>();
        Assert.False(r.m_easyShadow.gameObject.activeSelf);
        GlobalValue.BattleType = battle;
        Quality(quality);
        r.QualityControll();
        Assert.Equal(shown, r.m_easyShadow.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(GameEnum.BattleType.HeroBattle, true)]
    [InlineData(GameEnum.BattleType.LordBattle, false)]
    public void BloodBarFollowsTheHudThroughTheFightCamerasInHeroBattles(GameEnum.BattleType battle, bool follows)
    {
        GlobalValue.BattleType = battle;
        var scene = FightSceneManager.GetInstance();
        scene.m_fight3DCamera = Cam("Fight3D", new Vector3(0, 0, -10));
        scene.m_fight3DCamera.tag = "MainCamera";
        scene.fightUI = scene.gameObject.AddComponent<FightUI>();
        scene.fightUI.m_uiCamera = Cam("UI", new Vector3(100, 0, -10));
        var r = Spawn(1001).GetComponent<ActorRendererBase>();
        r.SetBloodBar(Spawn(9002).GetComponent<ActorBloodBar>());
        r.m_bloodBar.transform.position = new Vector3(0, 0, 5);
        r.m_hud.position = new Vector3(1, 2, 0);
        EngineHost.Step();
        Near(follows ? new Vector3(101, 2, 5) : new Vector3(0, 0, 5), r.m_bloodBar.transform.position);
        Assert.False(r.IsInSight());   // true means off screen
        r.transform.position = new Vector3(50, 0, 0);
        Assert.True(r.IsInSight());
    }

    [Fact]
    public void MeshActorPlaysStatesOnItsMeshAnimatorAndPauses()
    {
        var r = Spawn(1001).GetComponent<ActorRendererMesh>();
        var actor = new ActorBase(r);
        actor.GetController().ChangeStateImmediately(ActionState.BigOnePre, true, string.Empty);
        Assert.Equal("Skill1Pre", r.m_meshAnimator.currentAnimation);
        r.gameObject.AddComponent<ActorAnimationController>().SetController(actor).BinOnePreFinished();
        Assert.Equal("Skill1Loop", r.m_meshAnimator.currentAnimation);
        r.Pause();
        Assert.Equal(0f, r.m_meshAnimator.speed);
        r.Resume();
        Assert.Equal(1f, r.m_meshAnimator.speed);
    }

    [Fact]
    public void SequenceActorBakesAMeshAndPlaysClipsFramePerFrame()
    {
        var f = Enumerable.Range(0, 4).Select(i => new Mesh { name = "f" + i }).ToArray();
        var anim = new SequnceAnimation();
        anim.SequnceAnimationDic["Stand"] = new SequnceClip { AnimationName = "Stand", IsLoop = true, Animations = f.ToList() };
        anim.SequnceAnimationDic["Dead"] = new SequnceClip { AnimationName = "Dead", Animations = f.Take(3).ToList() };
        SequnceRendererManager.GetInstance().Register(7, anim);
        var r = Spawn(1002).GetComponent<ActorRendererSequnce>();
        var skin = r.GetComponentInChildren<SkinnedMeshRenderer>();
        skin.GetComponent<LODSwitcher>().meshes = new[] { new Mesh(), new Mesh { name = "lod1" } };
        var ctrl = new ActorBase(r).GetController();
        ctrl.ChangeStateImmediately(ActionState.Stand, true, string.Empty);
        Func<string> frames = () => string.Concat(Enumerable.Range(0, 4).Select(i => { EngineHost.Step(); return r.MeshRenderer.GetComponent<MeshFilter>().sharedMesh.name; }));
        Assert.Equal("f0f1f2f0", frames());   // looping: the last frame is never shown
        Assert.Equal(("lod1", false, false, 8, skin.transform.parent), (skin.sharedMesh.name, skin.enabled, r.m_animator.enabled, r.MeshRenderer.gameObject.layer, r.MeshRenderer.transform.parent));
        Assert.True(r.IsAction("Stand") && !r.IsEnd("Stand"));
        ctrl.ChangeStateImmediately(ActionState.Dead, true, string.Empty);
        EngineHost.Step();
        Assert.True(r.IsAction("Dead") && !r.IsEnd("Dead"));
        EngineHost.Step();
        Assert.True(!r.IsAction("Dead") && r.IsEnd("Dead"));
        EngineHost.FrameTime = 0.07f;   // one mesh a 0.033 s: a slow frame catches up
        ctrl.ChangeStateImmediately(ActionState.Stand, true, string.Empty);
        Assert.Equal("f1f0f2f1", frames());
    }

    [Fact]
    public void ZombieWaveSpawnsFromThePoolWalksDiesDissolvesAndRespawns()
    {
        AssetManager.LoadAsset<GameObject>("5001.prefab").GetComponentInChildren<Renderer>().sharedMaterial.SetFloat("_DissolveValue", 2);
        var spawn = AssetManager.LoadPrefab("Spawner.prefab").GetComponent<ZombieSpawn>();
        var point = spawn.transform.Find("Points/P1");
        EngineHost.Step();
        Assert.False(spawn.gatlingFx.activeSelf);
        spawn.StartAttack();
        EngineHost.Run(0.6f);
        Assert.Equal((1, 1, true), (point.childCount, spawn.currentZombiesCount, spawn.gatlingFx.activeSelf));
        var first = point.GetChild(0).GetComponent<ZombieAttack>();
        EngineHost.Run(5.4f);
        Assert.Equal((5, 5), (point.childCount, spawn.currentZombiesCount));
        var wave = point.Cast<Transform>().ToList();
        DiesAndDissolves(first);   // at most 5 at a point: the ticks till 15 s spawn none
        Sim(() => point.childCount == 0);
        EngineHost.Run(1.2f);
        Assert.Equal((0, false, 5), (spawn.currentZombiesCount, spawn.gatlingFx.activeSelf, UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "Blood(Clone)")));

        spawn.StartAttack();
        EngineHost.Run(0.6f);
        var again = point.GetChild(0).GetComponent<ZombieAttack>();
        Assert.Contains(again.transform, wave);
        Assert.Equal(2f, again.GetComponentInChildren<Renderer>().material.GetFloat("_DissolveValue"));
        DiesAndDissolves(again);
    }

    static void DiesAndDissolves(ZombieAttack z)
    {
        var body = z.GetComponentInChildren<MeshAnimator>();
        var mat = body.GetComponent<Renderer>().material;
        Sim(() => body.currentAnimation == "Dead");
        Assert.InRange(z.transform.localPosition.magnitude, 10.9f, 12.1f);
        float died = Time.time;
        Sim(() => mat.GetFloat("_DissolveValue") < 1);
        Assert.True(z.gameObject.activeSelf);
        Sim(() => !z.gameObject.activeSelf);
        Assert.InRange(Time.time - died, 2.7f, 2.9f);
        Assert.True(mat.GetFloat("_DissolveValue") <= 0);
    }

    [Fact]
    public void ButtonClicksPlayTheirStatesOnTheObjectsFoundThroughCanvas()
    {
        var scene = AssetManager.LoadPrefab("Scene.prefab").transform;
        EngineHost.Step();
        scene.GetComponentInChildren<ButtonClick>().skill02();
        scene.GetComponentInChildren<ButtonClick>().dead();
        scene.GetComponentInChildren<ButtonClick2>().move();
        Assert.Equal(new[] { "Skill02", "Dead" }, scene.Find("Hero").GetComponent<Animator>().playedStates);
        Assert.Equal(new[] { "Move", "Move" }, new[] { "A", "B" }.Select(n => scene.Find(n).GetComponent<Animator>().currentState));
    }

    [Fact]
    public void ShakeTestShakesOncePerChangeOfActive()
    {
        var shake = new GameObject("cam").AddComponent<ShakeTest>();
        Func<int> shaken = () => Enumerable.Range(0, 40).Count(i => { EngineHost.Step(); return shake.transform.localRotation != Quaternion.identity; });
        Assert.Equal(0, shaken());
        shake.active = true;
        Assert.InRange(shaken(), 10, 30);
        Assert.Equal(0, shaken());
        shake.active = false;
        Assert.InRange(shaken(), 10, 30);
    }

    [Theory]
    [InlineData("Inlet", "train_2_01", false, true)]
    [InlineData("Inlet", "train_1_01", true, false)]
    [InlineData("Outlet", "train_2_01", false, false)]
    [InlineData("Outlet", "train_2_01", true, true)]
    public void GatesStopTrain2ThroughCarController(string gate, string train, bool needToStop, bool stops)
    {
        var g = new GameObject(gate);
        g.transform.position = new Vector3(0, 0, 3);
        g.AddComponent<BoxCollider>().isTrigger = true;
        g.AddComponent(typeof(Inlet).Assembly.GetType(gate));
        var car = new GameObject(train);
        car.AddComponent<BoxCollider>();
        car.AddComponent<CarController>().NeedToStop = needToStop;
        EngineHost.Run(4);
        Assert.Equal(stops, CarController._CarController.m_speed == 0);
        Assert.Equal(stops, car.transform.position.z < 2.5f);
    }

    [Fact]
    public void AutoDestructionTimesFromTheSecondEnableAndPrefersTheLuaCallback()
    {
        var go = Spawn(8001);
        EngineHost.Run(1);
        Assert.True(go != null);
        go.SetActive(false);
        go.SetActive(true);
        EngineHost.Run(0.4f);
        Assert.True(go != null);
        EngineHost.Run(0.2f);
        Assert.True(go == null);
        var ad = Spawn(8001).GetComponent<AutoDestruction>();
        ad.SetFinishLuaFunc(Fn("done"));
        ad.AutoDestory();
        EngineHost.Run(0.6f);
        Assert.Equal(1, Calls("done"));
        Assert.True(ad != null);
    }
}
