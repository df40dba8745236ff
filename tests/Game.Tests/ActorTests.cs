// Issue 7: hero show, fight actor renderers, zombie waves, test scenes and AutoDestruction, on prefabs of a bundle
// served through AssetManager and ResourcePoolManager as the program serves them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FSG.MeshAnimator;
using UnityEngine;
using Xunit;
using BT = GameEnum.BattleType;

/// <summary>
/// The constructor packs the text prefabs of Content into an "actors" bundle. Numeric names are
/// then spawned by id through ResourcePoolManager, and the other names are loaded through
/// AssetManager.
/// </summary>
public class ActorTests : GameTest
{
    // Where AddEffect puts an effect, by ActorEffectPos 0..13; the actor prefab has a child for each m_ field.
    const string Points = "m_head m_hurt m_foot FightGroup m_effectBegin m_leftHand m_rightHand m_primaryWeapon m_secondWeapon m_prefabChest m_prefabHead m_hurt FightBack m_prefabHurt m_hud m_easyShadow m_gameScale";
    /// <summary>
    /// Only the m_ entries are actor fields. Distinct drops the second m_hurt, leaving 14 children.
    /// </summary>
    static readonly string[] Fields = Points.Split(' ').Where(p => p.StartsWith("m_")).Distinct().ToArray();
    /// <summary>
    /// The actor root references each child by name. Body sits under m_gameScale because that is
    /// the last field listed before it, which matches the m_animator path.
    /// </summary>
    static string Actor(string comp) => "A : " + comp + " m_animator=@m_gameScale/Body " + string.Join(" ", Fields.Select(p => p + "=@" + p))
        + string.Concat(Fields.Select(p => "\n  " + p)) + "\n    Body : Animator ; MeshAnimator ; SkinnedMeshRenderer material=Skin ; LODSwitcher";
    static string Hero(string id) => id + "_show : Animator runtimeAnimatorController=[Show,Skill]\n  body : SkinnedMeshRenderer material=Skin";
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
        ["FxA.prefab"] = "FxA",
        ["FxB.prefab"] = "FxB",
        ["Stage.prefab"] = "Stage : EffectsNode\n  EF_10000_show\n  FxA\n  FxB",
        ["Scene.prefab"] = "Scene\n  Canvas : HeroAnimationTest hero=@Hero ; AnimationObjects objs=[@A,@B]\n  Hero : Animator\n  A : Animator\n  B : Animator\n  Btn : ButtonClick ; ButtonClick2",
    };

    /// <summary>
    /// The bundle and manifest files must be written before InitManifest and the pool's Initialize
    /// read them.
    /// </summary>
    public ActorTests()
    {
        string res = Path.Combine(DataDir, "res");
        Bundle(Path.Combine(res, "actors"), Content.Select(a => (a.Key, a.Value)).ToArray());
        File.WriteAllText(Path.Combine(res, "manifest"), "actors " + string.Join(" ", Content.Keys));
        CSingletonMonoBehaviour<AssetBundleManager>.Instance.InitManifest();
        ResourcePoolManager.GetInstance().Initialize();
    }

    public override void Dispose()   // the statics these tests set go back to their defaults
    {
        GlobalValue.BattleType = BT.Unkonwn; ActorRendererUI.ISENABLERAYCAST = false; EffectsDataCtrl.EffectsData.Clear();
        base.Dispose();
    }

    static GameObject Spawn(int id) => ResourcePoolManager.GetInstance().SpawnResourceSynchronous(id);
    static T Spawn<T>(int id) => Spawn(id).GetComponent<T>();
    static string State(Transform t) => t.GetComponent<Animator>().currentState;
    static Camera Cam(string name, float x) { var c = new GameObject(name).AddComponent<Camera>(); c.transform.position = new Vector3(x, 0, -10); return c; }
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, "expected " + expected + ", got " + actual);
    static void Quality(GameQualitySetting q) => UserDefault.getInstance().setIntegerForKey("GameQualitySetting", (int)q);
    /// <summary>
    /// Steps up to 900 frames until the condition holds, then fails if it still does not.
    /// </summary>
    static void Sim(Func<bool> done) { for (int i = 0; i < 900 && !done(); i++) EngineHost.Step(); Assert.True(done()); }

    [Fact]
    public void HeroSwitchDissolvesThenShowsTheNewHeroWithEffects()
    {
        EffectsDataCtrl.EffectsData.Clear();
        // Hero 10002 lists two effects, which FxA and FxB receive when it is shown.
        EffectsDataCtrl.EffectsData["10002"] = new List<string> { "FxA-1", "FxB-2" };
        var stage = AssetManager.LoadPrefab("Stage.prefab").transform;   // EffectsNode
        var show = new GameObject("HeroShow").AddComponent<HeroShow>();
        show.HeroSwitch("10002", Fn("a")); EngineHost.Run(0.1f);
        var first = show.transform.GetChild(0);
        Assert.Equal(("10002_show(Clone)", 10, "Show", 1, true), (first.name, first.gameObject.layer, State(first), Calls("a"), stage.Find("FxB").GetChild(0).gameObject.activeSelf));
        show.HeroSwitch("77777", Fn("b"));   // not in HeroHave: the 10000 model and effects
        show.HeroSwitch("10003", Fn("c"));   // during the dissolve: only the callback
        EngineHost.Run(0.5f);
        // Half a second into the dissolve, the value is strictly between its ends.
        Assert.InRange(show._dissolveMat.GetFloat("_DissolveValue"), 0.05f, 0.95f);
        EngineHost.Run(0.6f);
        var hero = show.transform.GetChild(0);
        // The old model has been destroyed, and the 10000 model stands in its place. Both
        // callbacks queued during the switch ran once.
        Assert.Equal((true, "10000_show(Clone)", 10, "Show", 1, 1), (first == null, hero.name, hero.gameObject.layer, State(hero), Calls("b"), Calls("c")));
        Assert.True(stage.Find("EF_10000_show").GetChild(0).gameObject.activeSelf);
        show.HeroSwitch("77777", Fn("d")); EngineHost.Run(0.1f);   // the same hero: only the callback
        Assert.Equal((1, hero), (Calls("d"), show.transform.GetChild(0)));
        Input.mousePosition = new Vector3(100, 50, 0); Input.SetMouseButton(0, true); EngineHost.Step();
        Input.mousePosition = new Vector3(130, 60, 0); EngineHost.Step();
        // A drag of 30 pixels to the right turns the hero from 0 to 330 degrees, that is, minus
        // 30.
        Assert.Equal(330f, hero.eulerAngles.y, 2);
        show.HeroSwitch("10002", null); EngineHost.Run(1.1f);   // listed in EffectsDataCtrl: each listed effect
        Assert.Equal("FxA(Clone)FxB(Clone)", stage.Find("FxA").GetChild(0).name + stage.Find("FxB").GetChild(0).name);
        hero = show.transform.GetChild(0);
        // "sKILL" plays the controller's "Skill" state, so the chip name is matched without regard
        // to case.
        HeroShow.PlayAnimationChip(Singleton<ObjectIndexManager>.Instance.AddGameObject(hero.gameObject), "sKILL");
        Assert.Equal("Skill", State(hero));
    }

    [Theory]
    [InlineData("ShowCamera", 8, false, true)]
    [InlineData("ShowCamera", 0, false, false)]
    [InlineData("ShowCamera", 8, true, false)]
    [InlineData("MainCamera", 8, false, false)]
    [InlineData("ShowCamera", 8, false, true, 900)]   // the touch ends over empty space
    public void ShowActorTurnsAndCallsBackForATouchOnItself(string camera, int layer, bool blocked, bool works, float endX = 568)
    {
        Cam(camera, 0);
        var go = new GameObject("actor", typeof(BoxCollider)) { layer = layer };
        // The blocker stands between the camera at z -10 and the actor at z 0.
        if (blocked) new GameObject("other", typeof(BoxCollider)) { layer = 8 }.transform.position = new Vector3(0, 0, -2);
        var ui = go.AddComponent<ActorRendererUI>();
        ActorRendererUI.ISENABLERAYCAST = true;
        ui.ResetRaycast(true, true); ui.ReSetCallBack(Fn("ui"));
        Input.SetAxis("Mouse X", 2);
        foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended })
        {
            Input.SetTouches(new Touch { position = new Vector2(phase == TouchPhase.Ended ? endX : 568, 320), phase = phase }); EngineHost.Step();
        }
        // m_isCheck follows only the camera's name, and is true even when the touch is blocked or
        // misses.
        Assert.Equal((works ? 1 : 0, works ? 288f : 0f, camera == "ShowCamera"), (Calls("ui"), (float)Math.Round(go.transform.eulerAngles.y, 2) % 360, ui.m_isCheck));
    }

    [Fact]
    public void AddEffectAttachesAtEveryPosition()
    {
        GlobalValue.BattleType = BT.HeroBattle;
        // HeroBattle positions use FightBack as a parent; EffectBack is used in LordBattle.
        FightSceneManager.GetInstance().m_fightBack = new GameObject("FightBack");
        FightLordSceneManager.GetInstance().m_effectBack = new GameObject("EffectBack").transform;
        var r = Spawn<ActorRendererBase>(1001);
        r.transform.position = new Vector3(1, 0, 2); r.transform.rotation = Quaternion.Euler(0, 90, 0);
        // Position 12 takes m_prefabHurt's world position. With the actor at (1,0,2) turned 90
        // degrees, local (0,0,2) becomes (2,0,0), giving (3,0,2).
        r.m_prefabHurt.localPosition = new Vector3(0, 0, 2);
        Func<int, string> add = pos =>
        {
            var fx = Spawn(9001).transform;
            // Position and scale are set to 5 first, so the asserts show AddEffect resets them.
            fx.localPosition = fx.localScale = new Vector3(5, 5, 5);
            r.AddEffect(pos, fx.GetComponent<Effect>());   // the int overload Lua calls
            Near(pos == 3 ? new Vector3(1, 0, 2) : pos == 12 ? new Vector3(3, 0, 2) : Vector3.zero, fx.localPosition);
            Near(Vector3.one, fx.localScale);
            Assert.True((pos == 3 ? r.transform.rotation : Quaternion.identity) == fx.localRotation);
            return fx.parent.name;
        };
        // Positions 0 to 13 map to the names in Points; 14 falls back to the actor root.
        Assert.Equal(Points.Split(' ').Take(14).Append("A(Clone)"), Enumerable.Range(0, 15).Select(add));
        GlobalValue.BattleType = BT.LordBattle; r.m_hurt = null;
        // In LordBattle, position 3 goes to EffectBack. With m_hurt cleared, positions 1 and 11
        // fall back to the actor root.
        Assert.Equal(new[] { "EffectBack", "A(Clone)", "A(Clone)" }, new[] { 3, 1, 11 }.Select(add));
    }

    [Fact]
    public void MeshActorPlaysOnItsMeshAnimatorAndTearsDownToThePoolOnce()
    {
        var r = Spawn<ActorRendererMesh>(1001);
        var actor = new ActorBase(r);
        actor.GetController().ChangeStateImmediately(ActionState.BigOnePre, true, string.Empty);
        Assert.Equal("Skill1Pre", r.m_meshAnimator.currentAnimation);
        r.gameObject.AddComponent<ActorAnimationController>().SetController(actor).BinOnePreFinished();
        Assert.Equal("Skill1Loop", r.m_meshAnimator.currentAnimation);
        r.Pause(); Assert.Equal(0f, r.m_meshAnimator.speed);
        r.Resume(); Assert.Equal(1f, r.m_meshAnimator.speed);
        // The MoveOrder suffixes in enum order are Begin, Move, Arrive and Back.
        Assert.Equal("BeginMoveArriveBack", string.Concat(Enum.GetValues<SkillEnum.MoveOrder>().Select(ActorRendererBase.GetMoveActionNameSuffix)));
        // Calling InitRigidBody twice must still leave a single Rigidbody.
        r.InitRigidBody(); r.InitRigidBody();
        var rb = Assert.Single(r.gameObject.GetComponents<Rigidbody>());
        Assert.Equal((0.001f, 10000f, 10000f, false, false, RigidbodyConstraints.FreezeRotation), (rb.mass, rb.drag, rb.angularDrag, rb.useGravity, rb.isKinematic, rb.constraints));
        var untimed = r.AddEffect(ActorEffectPos.Head, Spawn<Effect>(9001)).gameObject;
        var timed = r.AddEffect(ActorEffectPos.Hurt, Spawn<Effect>(9003)).gameObject;
        // Without the flag, only the effect with m_destroyTime is removed; with it, every effect
        // is removed.
        r.RemoveAllEffectResource(false); Assert.Equal((true, false), (untimed.activeSelf, timed.activeSelf));
        r.RemoveAllEffectResource(true); Assert.False(untimed.activeSelf);
        r.AddEffect(ActorEffectPos.Head, Spawn<Effect>(9001));
        var bar = Spawn<ActorBloodBar>(9002);
        var hud = new GameObject("hud").AddComponent<FightHUDText>();
        r.SetBloodBar(bar); r.SetHUDText(hud); r.AddHUDString("-12", FightHUDText.Type.Damage);
        r.SetPosition(new Vector3(3, 0, 0)); r.DestorByOhter(); EngineHost.Step();
        // Teardown destroys the HUD text, deactivates the actor, its effect and its blood bar,
        // moves it to x 999, plays Show and clears the blood bar.
        Assert.Equal((true, false, false, false, 999f, "Show", null), (hud == null, r.gameObject.activeSelf, untimed.activeSelf, bar.gameObject.activeSelf,
            r.transform.localPosition.x, r.m_meshAnimator.currentAnimation, r.GetBloodBar()));
        // The pool hands back the very objects the teardown returned.
        Assert.Equal(new[] { untimed, bar.gameObject, r.gameObject }, new[] { Spawn(9001), Spawn(9002), Spawn(1001) });
        r.DestorByOhter(); Assert.True(r.gameObject.activeSelf);   // not respawned: a second teardown does nothing
        r.Respawn(); r.DestorByOhter(); Assert.False(r.gameObject.activeSelf);
    }

    [Fact]
    public void QueuedActionsAreDroppedByAnImmediatePlay()
    {
        var q = new GameObject("q").AddComponent<QueueActor>();
        q.PlayActionByQueue("Skill0"); q.PlayActionByQueue("Win"); Assert.Equal(2, q.Queued);
        q.PlayAction(ActionState.Stand); Assert.Equal(0, q.Queued);
    }

    /// <summary>
    /// Nothing ever counts as playing or ended, so queued names stay queued until PlayAction drops
    /// them.
    /// </summary>
    class QueueActor : ActorRendererBase
    {
        public int Queued => m_actionNameQueue.Count;
        public override bool IsAction(string actionName) => false;
        public override bool IsEnd(string actionName) => false;
    }

    [Theory]
    [InlineData(BT.HeroBattle, GameQualitySetting.High)]
    [InlineData(BT.HeroBattle, GameQualitySetting.Medium)]
    [InlineData(BT.LordBattle, GameQualitySetting.High)]
    public void InHeroBattlesTheBloodBarFollowsTheHudAndHighQualityShowsTheShadow(BT battle, GameQualitySetting quality)
    {
        bool hero = battle == BT.HeroBattle;
        // Low quality is set before the spawn so Awake hides the shadow. Only HeroBattle at High
        // shows it again.
        Quality(GameQualitySetting.Low);
        var r = Spawn<ActorRendererBase>(1001);   // its Awake hides the shadow at Low quality
        var scene = FightSceneManager.GetInstance();
        scene.m_fight3DCamera = Cam("Fight3D", 0);
        scene.m_fight3DCamera.tag = "MainCamera";
        (scene.fightUI = scene.gameObject.AddComponent<FightUI>()).m_uiCamera = Cam("UI", 100);
        r.SetBloodBar(Spawn<ActorBloodBar>(9002));
        r.m_bloodBar.transform.position = new Vector3(0, 0, 5);
        r.m_hud.position = new Vector3(1, 2, 0);
        GlobalValue.BattleType = battle; Quality(quality); r.QualityControll(); EngineHost.Step();
        Assert.Equal(hero && quality == GameQualitySetting.High, r.m_easyShadow.gameObject.activeSelf);
        Near(hero ? new Vector3(101, 2, 5) : new Vector3(0, 0, 5), r.m_bloodBar.transform.position);
        Assert.False(r.IsInSight());   // true means off screen
        // At x 50 the actor is beyond the 3D camera's view.
        r.transform.position = new Vector3(50, 0, 0); Assert.True(r.IsInSight());
    }

    [Fact]
    public void SequenceActorBakesAMeshAndPlaysClipsFrameByFrame()
    {
        // Stand loops over four meshes and Dead runs through three; both are registered under
        // model 7, the m_modelID of prefab 1002.
        var f = Enumerable.Range(0, 4).Select(i => new Mesh { name = "f" + i }).ToArray();
        var anim = new SequnceAnimation();
        anim.SequnceAnimationDic["Stand"] = new SequnceClip { AnimationName = "Stand", IsLoop = true, Animations = f.ToList() };
        anim.SequnceAnimationDic["Dead"] = new SequnceClip { AnimationName = "Dead", Animations = f.Take(3).ToList() };
        SequnceRendererManager.GetInstance().Register(7, anim);
        var r = Spawn<ActorRendererSequnce>(1002); var skin = r.GetComponentInChildren<SkinnedMeshRenderer>();
        // The skin ends up with the mesh at LOD index 1.
        skin.GetComponent<LODSwitcher>().meshes = new[] { new Mesh(), new Mesh { name = "lod1" } };
        var ctrl = new ActorBase(r).GetController(); ctrl.ChangeStateImmediately(ActionState.Stand, true, string.Empty);
        Func<string> frames = () => string.Concat(Enumerable.Range(0, 4).Select(i => { EngineHost.Step(); return r.MeshRenderer.GetComponent<MeshFilter>().sharedMesh.name; }));
        Assert.Equal("f0f1f2f0", frames());   // looping: the last frame is never shown
        r.SetPause(true); Assert.Equal("f0f0f0f0", frames()); r.SetPause(false);
        // The skin and animator are switched off, and the baked mesh renderer sits beside the skin
        // on layer 8.
        Assert.Equal(("lod1", false, false, 8, skin.transform.parent), (skin.sharedMesh.name, skin.enabled, r.m_animator.enabled, r.MeshRenderer.gameObject.layer, r.MeshRenderer.transform.parent));
        Assert.True(r.IsAction("Stand") && !r.IsEnd("Stand"));
        ctrl.ChangeStateImmediately(ActionState.Dead, true, string.Empty);
        EngineHost.Step(); Assert.True(r.IsAction("Dead") && !r.IsEnd("Dead"));
        // Dead's three frames take two steps to end.
        EngineHost.Step(); Assert.True(!r.IsAction("Dead") && r.IsEnd("Dead"));
        EngineHost.Run(0.5f); ctrl.ChangeStateImmediately(ActionState.Dead, true, string.Empty);
        EngineHost.Step(); Assert.True(r.IsAction("Dead"));   // time spent idle does not run the next clip ahead
        EngineHost.FrameTime = 0.07f;   // one mesh a 0.033 s: a slow frame catches up
        ctrl.ChangeStateImmediately(ActionState.Stand, true, string.Empty);
        // At 0.07 s a frame, a step can pass two meshes.
        Assert.Equal("f1f0f2f1", frames());
    }

    [Fact]
    public void ZombieWaveSpawnsWalksDiesDissolvesAndRespawns()
    {
        // Spawned zombies copy this shared material, so they start at 2, as the respawned one
        // shows.
        AssetManager.LoadAsset<GameObject>("5001.prefab").GetComponentInChildren<Renderer>().sharedMaterial.SetFloat("_DissolveValue", 2);
        var spawn = AssetManager.LoadPrefab("Spawner.prefab").GetComponent<ZombieSpawn>(); var point = spawn.transform.Find("Points/P1");
        EngineHost.Step(); Assert.False(spawn.gatlingFx.activeSelf);
        spawn.StartAttack(); EngineHost.Run(0.6f);
        // The first zombie spawns within 0.6 s and turns the gatling effect on.
        Assert.Equal((1, 1, true), (point.childCount, spawn.currentZombiesCount, spawn.gatlingFx.activeSelf));
        var first = point.GetChild(0).GetComponent<ZombieAttack>();
        EngineHost.Run(5.4f); Assert.Equal((5, 5), (point.childCount, spawn.currentZombiesCount));
        var wave = point.Cast<Transform>().ToList();
        DiesAndDissolves(first);   // at most 5 at a point: the ticks till 15 s spawn none
        // The extra 1.2 s gives the spawner time to notice the empty point.
        Sim(() => point.childCount == 0); EngineHost.Run(1.2f);
        // One Blood is left for each of the five deaths.
        Assert.Equal((0, 0, false, 5), (point.childCount, spawn.currentZombiesCount, spawn.gatlingFx.activeSelf,
            UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "Blood(Clone)")));
        spawn.StartAttack(); EngineHost.Run(0.6f);
        var again = point.GetChild(0).GetComponent<ZombieAttack>();
        // The new wave reuses the pooled zombies of the first.
        Assert.Contains(again.transform, wave);
        Assert.Equal(2f, again.GetComponentInChildren<Renderer>().material.GetFloat("_DissolveValue"));
        DiesAndDissolves(again);
    }

    static void DiesAndDissolves(ZombieAttack z)
    {
        var body = z.GetComponentInChildren<MeshAnimator>();
        var mat = body.GetComponent<Renderer>().material;
        Sim(() => body.currentAnimation == "Dead");
        // A zombie dies after walking between 10.9 and 12.1 units from its point.
        Assert.InRange(z.transform.localPosition.magnitude, 10.9f, 12.1f);
        float died = Time.time;
        Sim(() => !z.gameObject.activeSelf);   // 0.8 s, then _DissolveValue 2 to 0 in 2 s
        Assert.Equal((2.8f, 0f), ((float)Math.Round(Time.time - died, 1), Math.Max(0, mat.GetFloat("_DissolveValue"))));
    }

    [Fact]
    public void ButtonClicksPlayStatesOnTheObjectsOfCanvas()
    {
        // One step lets the scene's components start before the clicks.
        var scene = AssetManager.LoadPrefab("Scene.prefab").transform; EngineHost.Step();
        var b = scene.GetComponentInChildren<ButtonClick>();
        b.skill02(); b.dead(); scene.GetComponentInChildren<ButtonClick2>().move();
        Assert.Equal(new[] { "Skill02", "Dead" }, scene.Find("Hero").GetComponent<Animator>().playedStates);
        Assert.Equal("MoveMove", State(scene.Find("A")) + State(scene.Find("B")));
    }

    [Fact]
    public void ShakeTestShakesOncePerChangeOfActive()
    {
        var shake = new GameObject("cam").AddComponent<ShakeTest>();
        // Counts how many of 40 frames leave the camera rotated.
        Func<int> shaken = () => Enumerable.Range(0, 40).Count(i => { EngineHost.Step(); return shake.transform.localRotation != Quaternion.identity; });
        Assert.Equal(0, shaken());
        // Each change of active shakes for 10 to 30 frames, once; no shaking follows until active
        // changes again.
        shake.active = true; Assert.InRange(shaken(), 10, 30); Assert.Equal(0, shaken());
        shake.active = false; Assert.InRange(shaken(), 10, 30);
    }

    [Theory]
    [InlineData("Inlet", "train_2_01", false, true)]
    [InlineData("Inlet", "train_1_01", true, false)]
    [InlineData("Outlet", "train_2_01", false, false)]
    [InlineData("Outlet", "train_2_01", true, true)]
    public void GatesStopTrain2ThroughCarController(string gate, string train, bool needToStop, bool stops)
    {
        // Inlet or Outlet is looked up by name in the game's assembly.
        var g = new GameObject(gate, typeof(BoxCollider), typeof(Inlet).Assembly.GetType(gate));
        g.transform.position = new Vector3(0, 0, 3);
        g.GetComponent<BoxCollider>().isTrigger = true;
        var car = new GameObject(train, typeof(BoxCollider), typeof(CarController));
        car.GetComponent<CarController>().NeedToStop = needToStop;
        EngineHost.Run(4);
        // Inlet stops train_2 only when it need not stop, never train_1. Outlet stops train_2 only
        // when NeedToStop is set.
        Assert.Equal((stops, stops), (CarController._CarController.m_speed == 0, car.transform.position.z < 2.5f));
    }

    [Fact]
    public void AutoDestructionTimesFromTheSecondEnableAndPrefersLua()
    {
        // Enabling from the spawn starts no timer. The 0.5 s delay counts from the second enable,
        // so the object is alive at 0.4 s and gone by 0.6 s.
        var go = Spawn(8001); EngineHost.Run(1); go.SetActive(false); go.SetActive(true);
        EngineHost.Run(0.4f); Assert.True(go != null);
        EngineHost.Run(0.2f); Assert.True(go == null);
        var ad = Spawn<AutoDestruction>(8001);
        // With a Lua finish function set, the delay ends in the call, and the object stays.
        ad.SetFinishLuaFunc(Fn("done")); ad.AutoDestory();
        EngineHost.Run(0.6f); Assert.Equal((1, true), (Calls("done"), ad != null));
    }
}
