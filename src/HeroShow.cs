/*
 * Shows one hero model at a time under this object, swaps it with a dissolve fade, and spins it
 * when the mouse is dragged. HeroSwitch starts two independent halves: fading out the current
 * model, or marking the fade done at once when there is none, and loading the new prefab. Each
 * half sets its flag and calls AllCompleted, and the swap happens only when both flags are set.
 * Effects load separately through loadEffects; AllCompleted attaches those already loaded and
 * lateEffectCall attaches any that arrive after the swap.
 */
using UnityEngine;
using System.Collections.Generic;
using SLua;
using DG.Tweening;
using System;

[CustomLuaClassAttribute]
public class HeroShow : MonoBehaviour 
{

    public static HeroShow instance;

    /// <summary>
    /// ID from the last accepted HeroSwitch; a switch to the same ID is ignored until UnloadHero
    /// empties it.
    /// </summary>
    private string lastHeroID = string.Empty;

    private Tweener _DissTween;

    public Material _dissolveMat;

    /// <summary>
    /// Passed to DOFloat as the tween duration in seconds, so a larger value fades more slowly.
    /// </summary>
    private float dissolvedSpeed = 1;

    private Vector2 lastMousePos = Vector2.zero;
    private Vector2 NewMousePos = Vector2.zero;

    /// <summary>
    /// The model on screen; hero_Load holds the newly loaded prefab until AllCompleted promotes it.
    /// </summary>
    private GameObject hero_Current;
    private GameObject hero_Load;

    /// <summary>
    /// GetHero's load callback for heroes; Awake adds loadCall and OnDestroy removes it.
    /// </summary>
    public Action<GameObject> loadCallCallBack;

    /// <summary>
    /// Filled only by DissolveHero; each renderer can be added once, since Dictionary.Add throws on
    /// a duplicate key.
    /// </summary>
    private Dictionary<SkinnedMeshRenderer, Material> MoreHero = new Dictionary<SkinnedMeshRenderer, Material>();
    /// <summary>
    /// The outgoing hero's own materials, saved before the dissolve material replaces them and put
    /// back when the tween completes.
    /// </summary>
    private Dictionary<SkinnedMeshRenderer, Material> originalMaterials = new Dictionary<SkinnedMeshRenderer, Material>();

    /// <summary>
    /// isloaded and isDissolved are the two halves AllCompleted waits for; isDissolveing is true
    /// while a fade-out runs and makes HeroSwitch return early.
    /// </summary>
    private bool isloaded = false;
    private bool isDissolved = false;
    private bool isDissolveing = false;

    /// <summary>
    /// IDs with their own show prefab; GetHeroID maps every other ID to "10000".
    /// </summary>
    public  List<string> HeroHave = new List<string> { "10000", "10002", "10003", "10004", "10010", "10013","10019","10021","10026","10027","10502","10503" };
    public List<string> MoreEffHeroList = new List<string> { "10003", "10019", "10020","10021" };


    /// <summary>
    /// Effects of the shown hero; loadEffects unloads and empties it before new loads append to it.
    /// </summary>
    public List<GameObject> HeroEff_Current = new List<GameObject>(); 

    static TweenCallback acb;

    // Use this for initialization
    void Awake()
    {
        instance = this;

        // Lets loadCall receive each hero prefab that GetHero loads through loadCallCallBack.
        loadCallCallBack += loadCall;
    }

    void Start()
    {
        if (_dissolveMat == null)
        {
            // Loaded only when no material was assigned; HeroSwitch and DissolveHero write
            // textures and _DissolveValue into it.
            _dissolveMat = AssetManager.LoadMaterial("Dissolve.mat");
        }
    }

    void OnDestroy()
    {
        loadCallCallBack -= loadCall;

        UnloadHero();
    }

    void OnGUI()
    {
        //获取鼠标起始坐标
        if (Event.current.type == EventType.MouseDown)
        {
            // Seeds the drag so the first MouseDrag measures from the press point.
            lastMousePos = Input.mousePosition;
        }

        //计算鼠标每帧方向
        if (Event.current.type == EventType.MouseDrag)
        {
            NewMousePos = Input.mousePosition;
            Vector2 dir = new Vector2(NewMousePos.x - lastMousePos.x, NewMousePos.y - lastMousePos.y);
            if (hero_Current != null)
            {
                // Turns about the model's own Y axis, one degree per pixel; a 12 px move right
                // gives Rotate(0, -12, 0).
                hero_Current.transform.Rotate(0, -dir.x, 0);
            }
            // Each drag event then rotates only by the movement since the previous event.
            lastMousePos = NewMousePos;
        }
    }



    /// <summary>
    /// Clearing lastHeroID lets the next HeroSwitch reload even the same ID.
    /// </summary>
    public void UnloadHero()
    {
        if (hero_Current != null)
        {
            AssetManager.UnloadPrefab(hero_Current, false);
        }
        hero_Current = null;
        lastHeroID = string.Empty;
    }

    // Hero切换
    public void HeroSwitch(string HeroId, LuaFunction luaCallback)
    {
        // A switch during a fade, or to the current ID, only calls the Lua callback so the caller
        // still hears back.
        if (isDissolveing || lastHeroID.CompareTo(HeroId) == 0) { if (luaCallback != null) { luaCallback.call(); } return; }
        // Set before loading, so a repeat request for this ID during the load is ignored.
        lastHeroID = HeroId;
        AudioMgr.Instance.PlayHeroAudio(string.Format("Sound{0}.mp3",HeroId));
        // "10002" gives "10002_show.prefab"; an unlisted ID such as "10001" gives
        // "10000_show.prefab".
        string show = GetHeroID(HeroId);

        //判断是否有上一个Hero 若有 需要去处理
        if (hero_Current != null)
        {
            // Every renderer of the outgoing model gets the shared dissolve material, fed its
            // _MainTex when it has one, so one tween on that material fades them all.
            SkinnedMeshRenderer[] skinnedmesh = hero_Current.GetComponentsInChildren<SkinnedMeshRenderer>();
            originalMaterials.Clear();
            for (int i = 0; i < skinnedmesh.Length; i++)
            {
                originalMaterials.Add(skinnedmesh[i],skinnedmesh[i].material);
                Texture matTexture = skinnedmesh[i].material.GetTexture("_MainTex");
                if (matTexture != null)
                {
                    _dissolveMat.SetTexture("_MainTex", matTexture);
                }
                skinnedmesh[i].material = _dissolveMat;
                // DOFloat starts from the current value, so the fade runs from 1 to 0 over
                // dissolvedSpeed seconds.
                _dissolveMat.SetFloat("_DissolveValue", 1);
            }
            _DissTween = _dissolveMat.DOFloat(0, "_DissolveValue", dissolvedSpeed);
            isDissolveing = true;
            _DissTween.OnComplete(() =>
            {
                // Hides the faded model and restores its materials before DissolveCall lets
                // AllCompleted swap in the new one.
                hero_Current.SetActive(false);
                foreach (KeyValuePair<SkinnedMeshRenderer, Material> kp in originalMaterials)
                {
                    kp.Key.material = kp.Value;
                }
                DissolveCall();
                isDissolveing = false;
            });
        }
        else
        {
            // Nothing to fade, so only the load is awaited.
            DissolveCall();
        }

        // With IsResEidtor true the prefab loads synchronously and loadCall runs before this
        // returns; otherwise it runs when the async load ends.
        GetHero(show, true, loadCallCallBack, luaCallback);

        if(show == "10000_show.prefab")
        {
            // An unlisted ID shows the fallback model, so its effects are also looked up under
            // "10000".
            HeroId = "10000";
        }

        // Old effects are unloaded here, before the new hero appears; new ones are added as their
        // async loads finish and are attached in AllCompleted, or at once if it has already run.
        loadEffects(HeroId, isMoreEff(HeroId));
    }

    // 获取武将资源
    public void GetHero(string assetName, bool asyn = false, Action<GameObject> CallBack = null, LuaFunction luaCallback = null)
    {
        // ".prefab" is appended only when absent anywhere in the name: "EF_1_show" becomes
        // "EF_1_show.prefab".
        if (!assetName.Contains(".prefab")) { assetName = string.Format("{0}.prefab", assetName); }
        // Loads at once, calling CallBack then luaCallback, in resource-editor mode or when asyn
        // is false; otherwise AssetManager loads asynchronously and takes both callbacks.
        if (AppEngine.Instance.IsResEidtor() || asyn == false)
        {
            GameObject go = AssetManager.LoadPrefab(assetName);
            if (CallBack != null) { CallBack(go); }
            if (luaCallback != null) { luaCallback.call(); }
        }
        else
        {
            AssetManager.LoadPrefabASyn(assetName, luaCallback, CallBack);
        }
    }

    public void DissolveCall()
    {
        isDissolved = true;

        AllCompleted();
    }


    /// <summary>
    /// Parks the new model under this object at the origin and unit scale, inactive until
    /// AllCompleted shows it.
    /// </summary>
    public void loadCall(GameObject obj)
    {
        hero_Load = obj;
        hero_Load.transform.SetParent(transform);
        hero_Load.transform.localScale = Vector3.one;
        hero_Load.transform.localPosition = Vector3.zero;
        hero_Load.SetActive(false);
        isloaded = true;

        AllCompleted();
    }



    /// <summary>
    /// Both halves call this, and only the second call acts, so the order does not matter: if the
    /// load ends first, loadCall returns here empty-handed and the tween's DissolveCall later
    /// performs the swap.
    /// </summary>
    void AllCompleted()
    {
        if (isDissolved && isloaded)
        {
            if (hero_Current != null)
            {
                AssetManager.UnloadPrefab(hero_Current, false);
            }
            hero_Current = hero_Load;
            hero_Current.SetActive(true);
            hero_Current.layer = 10;
            // Plays a clip named "show" from its start, when the model's animator has one.
            PlayAnimationChip(hero_Current, "show");

            for (int i = 0; i < HeroEff_Current.Count; i++)
            {
                // Cutting at the first '(' turns "Foo(Clone)" into the key "Foo"; effects with a
                // ShowEffects mount go there, others to the hero's root.
                var objName = HeroEff_Current[i].name.Split('(')[0];
                Transform parent = EffectsNode.ShowEffects.ContainsKey(objName) ? EffectsNode.ShowEffects[objName] : hero_Current.transform;
                HeroEff_Current[i].transform.SetParent(parent);
                HeroEff_Current[i].transform.localScale = Vector3.one;
                HeroEff_Current[i].transform.localPosition = Vector3.zero;
                HeroEff_Current[i].transform.localRotation = Quaternion.Euler(Vector3.zero);
                // Turning the effect off then on reruns its enable-time setup, so it starts over
                // with the new hero.
                HeroEff_Current[i].SetActive(false);
                HeroEff_Current[i].SetActive(true);
            }
    
            // Reset so the next switch must complete both halves again.
            isDissolved = false;
            isloaded = false;
        }
    }

    /// <summary>
    /// configuration is true when EffectsDataCtrl has a list for the ID; each loaded effect is
    /// stored inactive and attached by lateEffectCall only if no switch is in progress.
    /// </summary>
    public void loadEffects(string HeroId,bool configuration)
    {
        for (int i = 0; i < HeroEff_Current.Count; i++)
        {
            AssetManager.UnloadPrefab(HeroEff_Current[i], false);
        }
        HeroEff_Current.Clear();
        if (configuration)
        {
            List<string> effs = EffectsDataCtrl.EffectsData[HeroId];
            for (int i = 0; i < effs.Count ; i++)
            {
                // Only the text before the first '-' names the prefab: "Foo-2" loads "Foo.prefab".
                GetHero(effs[i].Split('-')[0] ,true, obj =>
                {
                    HeroEff_Current.Add(obj);
                    obj.SetActive(false);
                    lateEffectCall(obj);
                });
            }
        }
        else
        {
            // Without a list, one effect per hero: "10002" loads "EF_10002_show.prefab".
            string EffResName = string.Format("EF_{0}_show.prefab",HeroId);
            GetHero(EffResName, true, obj =>
            {
                HeroEff_Current.Add(obj);
                obj.SetActive(false);
                lateEffectCall(obj);
            });
        }
    }

    /// <summary>
    /// An effect whose load ends after AllCompleted has shown the hero is attached as AllCompleted
    /// attaches the others.
    /// </summary>
    void lateEffectCall(GameObject obj)
    {
        // Attaches only when a hero is shown and neither half of a switch is pending; otherwise
        // the effect waits in HeroEff_Current for AllCompleted.
        if (hero_Current != null && !isDissolveing && !isDissolved && !isloaded)
        {
            var objName = obj.name.Split('(')[0];
            obj.transform.SetParent(EffectsNode.ShowEffects.ContainsKey(objName) ? EffectsNode.ShowEffects[objName] : hero_Current.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// Fades any model with the same shared material and tween as HeroSwitch, saving originals in
    /// MoreHero; its completion handler restores nothing.
    /// </summary>
    public void DissolveHero(GameObject HeroObj)
    {
        SkinnedMeshRenderer[] skinnedmesh = HeroObj.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < skinnedmesh.Length; i++)
        {
            MoreHero.Add(skinnedmesh[i], skinnedmesh[i].material);
            Texture matTexture = skinnedmesh[i].material.GetTexture("_MainTex");
            _dissolveMat.SetTexture("_MainTex",matTexture);
            skinnedmesh[i].material = _dissolveMat;
            _dissolveMat.SetFloat("_DissolveValue", 1);

        }
        _DissTween = _dissolveMat.DOFloat(0, "_DissolveValue", dissolvedSpeed);
        isDissolveing = true;
        _DissTween.OnComplete(() =>
        {
        });
    }

    /// <summary>
    /// Returns the listed ID's show prefab name, or "10000_show.prefab" for any other ID, null
    /// included.
    /// </summary>
    public string GetHeroID(string HeroId)
    {
        string show = "10000";
        for(var i = 0;i < HeroHave.Count; i++)
        {
            if (string.Equals(HeroId, HeroHave[i]))
            {
                show = HeroHave[i];
            }
        }

        show += "_show.prefab";

        return show;
    }

    //手动播放动作
    public static void PlayAnimationChip(int obj, string chipName)
    {
        // Resolves the object through ObjectIndexManager, then plays as the GameObject overload
        // does.
        GameObject gObj = Singleton<ObjectIndexManager>.Instance.GetGameObjectByIndex(obj);
        PlayAnimationChip(gObj, chipName);
    }

    //手动播放动作
    static public void PlayAnimationChip(GameObject obj, string chipName)
    {
        // Uses the first Animator found in the object or its children and plays, on layer 0 from
        // time 0, the clip whose name matches ignoring case; with no Animator or no match nothing
        // happens.
        Animator anim = obj.GetComponentInChildren<Animator>();
        if (anim != null)
        {
            AnimationClip[] animChips = anim.runtimeAnimatorController.animationClips;
            for (int i = 0; i < animChips.Length; i++)
            {
                if (string.Equals(animChips[i].name.ToLower(), chipName.ToLower()))
                {
                    anim.Play(animChips[i].name, 0, 0);
                }
            }
        }
    }

    private bool isMoreEff(string heroId)
    {
        // Chooses the configured-list path in loadEffects.
        return EffectsDataCtrl.EffectsData.ContainsKey(heroId);
    }
}
