/*
 * Drives how a fight actor is shown: attach points for effects, action names for animation, the
 * shadow and rigidbody setup, the blood bar and floating HUD text, and sending the object back to
 * a resource pool. Subclasses do the actual playback through PlayAction, IsAction and IsEnd. The
 * base class turns ActionState and move-order values into the action-name strings those overrides
 * receive. BindActor records the actor and the original scale of m_gameScale, and teardown later
 * uses both. DestorByOhter is guarded by m_isDestroy, so teardown runs once until Respawn clears
 * the flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using SLua;
using System.Collections.Generic;

[CustomLuaClass]
public abstract class ActorRendererBase : FightObjectRenderer
{
	/// <summary>
	/// Attach points used by AddEffect and AddEffectInWorld. When m_hurt or m_effectBegin is
	/// unassigned, GetHurtPosition and GetFlyEffectBeginPosition fall back to the actor's own
	/// transform position.
	/// </summary>
	public Transform m_head;

	public Transform m_hurt;

	public Transform m_foot;

	public Transform m_primaryWeapon;

	public Transform m_secondWeapon;

	public Transform m_rightHand;

	public Transform m_leftHand;

	public Transform m_prefabChest;

	public Transform m_prefabHead;

	public Transform m_prefabHurt;

	/// <summary>
	/// World point that Update projects into UI space each frame to place the blood bar.
	/// </summary>
	public Transform m_hud;

	/// <summary>
	/// Shown or hidden by QualityControll, EnableEasyShadow and DisableEasyShadow.
	/// </summary>
	public Transform m_easyShadow;

	public Transform m_effectBegin;

	public Transform m_effectBegin2;

	/// <summary>
	/// Scale root. BindActor records its local scale and DespawnResource restores it. If it is
	/// assigned, the color, position and scale are also reset before pooling.
	/// </summary>
	public GameObject m_gameScale;

	public bool m_log;

	/// <summary>
	/// Action names handed to PlayAction; GetActionName and GetMoveActionNameSuffix return these
	/// same literals.
	/// </summary>
	public const string ACTION_NAME_STAND = "Stand";

	public const string ACTION_NAME_MOVE = "Move";

	public const string ACTION_NAME_HURT = "Hurt";

	public const string ACITON_NAME_SKILL_0 = "Skill0";

	public const string ACITON_NAME_SKILL_2 = "Skill2";

	public const string ACITON_NAME_SKILL_3 = "Skill3";

	public const string ACITON_NAME_SKILL_4 = "Skill4";

	public const string ACTION_NAME_SKILL_1_PRE = "Skill1Pre";

	public const string ACTION_NAME_SKILL_1_LOOP = "Skill1Loop";

	public const string ACITON_NAME_SKILL_1 = "Skill1";

	public const string ACTION_NAME_DEAD = "Dead";

	public const string ACTION_NAME_WIN = "Win";

	public const string ACTION_NAME_SHOW = "Show";

	public const string ACTION_NAME_STUN = "Stun";

	public const string ACTION_NAME_DEAD_2 = "Dead2";

	public const string ACTION_NAME_APPEAR = "Appear";

	public const string ACTION_NAME_RELIVE = "Relive";

	public const string ACTION_NAME_SKILL_GUILD = "Guild";

	/// <summary>
	/// Move-order suffixes returned by GetMoveActionNameSuffix. The move suffix is the same string
	/// as ACTION_NAME_MOVE.
	/// </summary>
	public const string ACTION_NAME_SKILL_MOVE_BEGIN = "Begin";

	public const string ACTION_NAME_SKILL_MOVE_MOVE = "Move";

	public const string ACTION_NAME_SKILL_MOVE_ARRIVE = "Arrive";

	public const string ACTION_NAME_SKILL_MOVE_BACK = "Back";

	private ActorBase m_actor;

	private FightHUDText m_fightHUDText;

	/// <summary>
	/// Set by DestorByOhter so teardown runs once; Respawn clears it when the object is reused.
	/// </summary>
	private bool m_isDestroy;

	/// <summary>
	/// Starts at 1 and is accumulated by SetTargetScale.
	/// </summary>
	private float m_targetScale = 1f;

	public Rigidbody m_rigidbody;

	public ActorBloodBar m_bloodBar;

	public RoleShaderChange m_shaderChange;

	public Animator m_animator;

	/// <summary>
	/// Stays at unit scale when no m_gameScale is assigned at BindActor time, so DespawnResource
	/// then has nothing else to restore.
	/// </summary>
	private Vector3 m_originGameScale = Vector3.one;

	/// <summary>
	/// Filled by PlayActionByQueue. The base PlayAction clears it, so a direct play discards any
	/// pending names.
	/// </summary>
	protected Queue<string> m_actionNameQueue = new Queue<string>();

	/// <summary>
	/// Implemented by each subclass against its own playback state.
	/// </summary>
	public abstract bool IsAction(string actionName);

	public abstract bool IsEnd(string actionName);

	/// <summary>
	/// base.Awake runs first, then InitComponent disables the LOD switchers and applies the quality
	/// setting.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		this.InitComponent();
	}

	/// <summary>
	/// Lord battles leave the shadow as it is. In other battles the easy shadow is active only at
	/// High quality.
	/// </summary>
	public void QualityControll()
	{
		if (GlobalValue.BattleType == GameEnum.BattleType.LordBattle)
		{
			return;
		}
		if (CSharpUtils.GetQualitySetting() == GameQualitySetting.High)
		{
			if (this.m_easyShadow != null)
			{
				this.m_easyShadow.gameObject.SetActive(true);
			}
		}
		else if (CSharpUtils.GetQualitySetting() != GameQualitySetting.High && this.m_easyShadow != null)
		{
			this.m_easyShadow.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reuses or adds a Rigidbody, with almost no mass, very high linear and angular drag and no
	/// gravity, so any push between actors dies out almost at once. The last constraints assignment
	/// freezes rotation on all three axes.
	/// </summary>
	public void InitRigidBody()
	{
		this.m_rigidbody = base.GetComponent<Rigidbody>();
		if (this.m_rigidbody == null)
		{
			this.m_rigidbody = base.gameObject.AddComponent<Rigidbody>();
		}
		this.m_rigidbody.mass = 0.001f;
		this.m_rigidbody.drag = 10000f;
		this.m_rigidbody.angularDrag = 10000f;
		this.m_rigidbody.useGravity = false;
		this.m_rigidbody.isKinematic = false;
		this.m_rigidbody.constraints = RigidbodyConstraints.FreezePositionY;
		this.m_rigidbody.constraints = (RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ);
	}

	/// <summary>
	/// Making the body kinematic stops physics from moving the actor.
	/// </summary>
	public void CancelRigidBody()
	{
		if (this.m_rigidbody != null)
		{
			this.m_rigidbody.isKinematic = true;
		}
	}

	/// <summary>
	/// Only hero battles run the renderer update and the blood-bar tracking; other battle types
	/// skip both.
	/// </summary>
	public override void Update()
	{
		if (GlobalValue.BattleType != GameEnum.BattleType.HeroBattle)
		{
			return;
		}
		base.Update();
		if (this.m_hud != null)
		{
			this.SetBloodBarPosition(this.m_hud.position);
		}
	}

	/// <summary>
	/// Projects the actor's position through the main camera. Returns false when the point is
	/// strictly inside the screen rectangle and true otherwise. For example, on a 1920x1080 screen,
	/// (100, 50) gives false and (-5, 50) gives true.
	/// </summary>
	public bool IsInSight()
	{
		Vector3 screenPos = Camera.main.WorldToScreenPoint(base.gameObject.transform.position);
		bool result = true;
		if (screenPos.x < Screen.width && screenPos.x > 0f && screenPos.y < Screen.height && screenPos.y > 0f)
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Text is dropped when no HUD text has been set through SetHUDText.
	/// </summary>
	public void AddHUDString(string text, FightHUDText.Type type)
	{
		if (this.m_fightHUDText != null)
		{
			this.m_fightHUDText.AddText(text, type);
		}
	}

	/// <summary>
	/// Adds changeScale to m_targetScale. For example, starting at 1, calls with +0.2 and then -0.1
	/// leave 1.1.
	/// </summary>
	public void SetTargetScale(float changeScale, float time)
	{
		this.m_targetScale += changeScale;
	}

	public Vector3 GetHurtPosition()
	{
		if (this.m_hurt == null)
		{
			return base.transform.position;
		}
		return this.m_hurt.position;
	}

	public Transform GetHUDTransform()
	{
		return this.m_hud;
	}

	public Vector3 GetFlyEffectBeginPosition()
	{
		if (this.m_effectBegin == null)
		{
			return base.transform.position;
		}
		return this.m_effectBegin.position;
	}

	/// <summary>
	/// Maps each listed ActionState to its action-name constant; BigOnePre and BigOneLoop map to
	/// the Skill1 pre and loop names. Unknown, and any state not listed, return an empty string;
	/// only Unknown logs, and only in debug builds.
	/// </summary>
	public static string GetActionName(ActionState actionState)
	{
		string result = string.Empty;
		switch (actionState)
		{
		case ActionState.Stand:
			result = "Stand";
			break;
		case ActionState.Move:
			result = "Move";
			break;
		case ActionState.Hurt:
			result = "Hurt";
			break;
		case ActionState.Skill0:
			result = "Skill0";
			break;
		case ActionState.Skill1:
			result = "Skill1";
			break;
		case ActionState.Skill2:
			result = "Skill2";
			break;
		case ActionState.Skill3:
			result = "Skill3";
			break;
		case ActionState.Skill4:
			result = "Skill4";
			break;
		case ActionState.Dead:
			result = "Dead";
			break;
		case ActionState.Win:
			result = "Win";
			break;
		case ActionState.Appear:
			result = "Appear";
			break;
		case ActionState.Relive:
			result = "Relive";
			break;
		case ActionState.BigOnePre:
			result = "Skill1Pre";
			break;
		case ActionState.BigOneLoop:
			result = "Skill1Loop";
			break;
		case ActionState.Show:
			result = "Show";
			break;
		case ActionState.Stun:
			result = "Stun";
			break;
		case ActionState.Unknown:
			if (GlobalValue.IsDebug)
			{
				GlobalValue.DebugError("Action unknown!");
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// Ready gives Begin and Beign gives Move. Any other order gives an empty string.
	/// </summary>
	public static string GetMoveActionNameSuffix(SkillEnum.MoveOrder order)
	{
		string result = string.Empty;
		switch (order)
		{
		case SkillEnum.MoveOrder.Ready:
			result = "Begin";
			break;
		case SkillEnum.MoveOrder.Beign:
			result = "Move";
			break;
		case SkillEnum.MoveOrder.Arrive:
			result = "Arrive";
			break;
		case SkillEnum.MoveOrder.Back:
			result = "Back";
			break;
		}
		return result;
	}

	/// <summary>
	/// Calls Awake again on RoleShaderChange when the object has one.
	/// </summary>
	public void ChangeMat()
	{
		if (base.GetComponent<RoleShaderChange>())
		{
			base.GetComponent<RoleShaderChange>().Awake();
		}
	}

	/// <summary>
	/// Goes through the protected string overload, which each subclass overrides.
	/// </summary>
	public void PlayAction(ActionState actionState)
	{
		this.PlayAction(ActorRendererBase.GetActionName(actionState));
	}

	public bool IsEnd(ActionState state)
	{
		return this.IsEnd(ActorRendererBase.GetActionName(state));
	}

	/// <summary>
	/// Only enqueues the name; consuming the queue is left to subclasses.
	/// </summary>
	public void PlayActionByQueue(string actionName)
	{
		this.m_actionNameQueue.Enqueue(actionName);
	}

	public virtual void PlayActorByQueue(string actionName)
	{
	}

	/// <summary>
	/// The base version only discards queued names; a subclass override replaces this unless it
	/// calls base.
	/// </summary>
	protected virtual void PlayAction(string actionName)
	{
		this.m_actionNameQueue.Clear();
	}

	public virtual void Pause()
	{
		if (this.m_isDestroy)
		{
			return;
		}
	}

	public virtual void Resume()
	{
		if (this.m_isDestroy)
		{
			return;
		}
	}

	public void StopMove()
	{
	}

	/// <summary>
	/// Switches the bound actor's controller straight to Show and restores its original color, so a
	/// pooled object comes back in a neutral state. Does nothing if no actor is bound.
	/// </summary>
	private void Stand()
	{
		if (this.m_actor == null)
		{
			return;
		}
		this.m_actor.GetController().ChangeStateImmediately(ActionState.Show, true, string.Empty);
		this.m_actor.GetController().ChangeToOriginalColor();
	}

	private void Despawn()
	{
	}

	/// <summary>
	/// Also caches RoleShaderChange. The scale captured here is what DespawnResource restores.
	/// </summary>
	public void BindActor(ActorBase actor)
	{
		this.m_actor = actor;
		this.m_shaderChange = base.transform.GetComponent<RoleShaderChange>();
		if (this.m_gameScale != null)
		{
			this.m_originGameScale = this.m_gameScale.transform.localScale;
		}
	}

	/// <summary>
	/// Warns in debug builds when no blood bar is assigned.
	/// </summary>
	public void SetBloodBarShow(bool isShow)
	{
		if (this.m_bloodBar == null)
		{
			if (GlobalValue.IsDebug)
			{
				GlobalValue.DebugWarning("Please set blood bar game object!");
			}
			return;
		}
	}

	/// <summary>
	/// Converts worldPos from the fight 3D camera's view into the UI camera's space and moves the
	/// blood bar there.
	/// </summary>
	public void SetBloodBarPosition(Vector3 worldPos)
	{
		if (this.m_bloodBar != null)
		{
			GlobalValue.ScenePositionToUIPosition(FightSceneManager.GetInstance().m_fight3DCamera, FightSceneManager.GetInstance().fightUI.GetUICamera(), worldPos, this.m_bloodBar.transform);
		}
	}

	public void DeadDissolve()
	{
		this.EnableDisslove();
	}

	public void EnableEasyShadow()
	{
		if (this.m_easyShadow != null)
		{
			this.m_easyShadow.gameObject.SetActive(true);
		}
	}

	public void DisableEasyShadow()
	{
		if (this.m_easyShadow != null)
		{
			this.m_easyShadow.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Teardown runs in this order: destroy every child Effect, return the blood bar to the pool,
	/// clear and dispose the HUD text, then reset and pool the actor itself. Each field is nulled
	/// so that a later call or reuse does not touch the released objects.
	/// </summary>
	public void DestorByOhter()
	{
		if (this.m_isDestroy)
		{
			return;
		}
		this.m_isDestroy = true;
		foreach (Effect effect in base.transform.GetComponentsInChildren<Effect>())
		{
			effect.DestroyByOther();
		}
		if (this.m_bloodBar != null)
		{
			ResourcePoolManager.GetInstance().DespawnResource(this.m_bloodBar.transform);
			this.m_bloodBar = null;
		}
		if (this.m_fightHUDText != null)
		{
			this.m_fightHUDText.Clear();
			this.m_fightHUDText.Dispose();
			this.m_fightHUDText = null;
		}
		this.DespawnResource();
	}

	/// <summary>
	/// Outside the LordFight scene the object is reset first. If it has a scale root, it is set to
	/// white, parked at x=999, given unit scale and made active. Effects on the head and hurt
	/// points are then force-removed and the controller is returned to Show. TestFight also turns
	/// the dissolve off. In every scene the transform then goes back to the pool.
	/// </summary>
	private void DespawnResource()
	{
		if (this.m_gameScale != null)
		{
			this.m_gameScale.transform.localScale = this.m_originGameScale;
		}
		if (SceneManager.GetActiveScene().name != "LordFight")
		{
			if (this.m_gameScale != null)
			{
				this.SetColor(Color.white);
				this.SetPosition(new Vector3(999f, 0f, 0f));
				this.SetScale(Vector3.one);
				this.ShowBody();
			}
			if (SceneManager.GetActiveScene().name == "TestFight")
			{
				this.DisableDisslove();
			}
			this.RemoveAllEffectResource(true);
			this.Stand();
		}
		ResourcePoolManager.GetInstance().DespawnResource(base.transform);
	}

	/// <summary>
	/// Exceptions from removing effects are caught, so teardown continues; they are logged only in
	/// debug builds.
	/// </summary>
	public void RemoveAllEffectResource(bool must)
	{
		try
		{
			this.RemoveSubEffects(this.m_head, must);
			this.RemoveSubEffects(this.m_hurt, must);
		}
		catch (Exception ex)
		{
			if (GlobalValue.IsDebug)
			{
				GlobalValue.DebugError(ex.ToString());
			}
		}
	}

	/// <summary>
	/// With must false, effects whose m_destroyTime is -1 are kept and all others are destroyed.
	/// </summary>
	private void RemoveSubEffects(Transform trans, bool must = true)
	{
		if (trans == null)
		{
			return;
		}
		foreach (Effect effect in trans.GetComponentsInChildren<Effect>())
		{
			if (must || effect.m_destroyTime != -1f)
			{
				effect.DestroyByOther();
			}
		}
	}

	/// <summary>
	/// Casts the int to ActorEffectPos without a range check, so an unlisted number reaches the
	/// default branch.
	/// </summary>
	public void AddEffect(int effectPos, Effect effect)
	{
		this.AddEffect((ActorEffectPos)effectPos, effect);
	}

	/// <summary>
	/// Parents the effect to the attach point for effectPos and zeroes its local position. The
	/// shared tail then resets local scale and rotation and calls InitOnEnable. Returns null for a
	/// null effect, otherwise the same effect.
	/// </summary>
	public Effect AddEffect(ActorEffectPos effectPos, Effect effect)
	{
		if (effect != null)
		{
			Transform effectTransform = effect.transform;
			switch (effectPos)
			{
			case ActorEffectPos.Head:
				effectTransform.parent = this.m_head;
				effectTransform.localPosition = Vector3.zero;
				break;
			case ActorEffectPos.Body:
				effectTransform.parent = ((!(this.m_hurt == null)) ? this.m_hurt : base.transform);
				effectTransform.localPosition = Vector3.zero;
				break;
			case ActorEffectPos.Foot:
				effectTransform.parent = this.m_foot;
				effectTransform.localPosition = Vector3.zero;
				break;
			// Pos puts the effect under the battle's scene root at the actor's position and copies
			// the actor's rotation. It returns early, so the zero-rotation reset below is skipped.
			// Battle types other than Hero and Lord leave the parent unchanged.
			case ActorEffectPos.Pos:
				if (GlobalValue.BattleType == GameEnum.BattleType.HeroBattle)
				{
					effectTransform.parent = FightManager.GetInstance(null).FightSceneMgr.GetFightGroup().transform;
				}
				else if (GlobalValue.BattleType == GameEnum.BattleType.LordBattle)
				{
					effectTransform.parent = FightLordSceneManager.GetInstance().m_effectBack;
				}
				effectTransform.localPosition = this.GetPosition();
				effectTransform.localScale = Vector3.one;
				effectTransform.localRotation = base.transform.rotation;
				effect.InitOnEnable();
				return effect;
			case ActorEffectPos.FlyBegin:
				effectTransform.parent = this.m_effectBegin;
				effectTransform.localPosition = Vector3.zero;
				break;
			case ActorEffectPos.LeftHand:
				effectTransform.parent = this.m_leftHand;
				effectTransform.localPosition = Vector3.zero;
				break;
			case ActorEffectPos.RightHand:
				effectTransform.parent = this.m_rightHand;
				effectTransform.localPosition = Vector3.zero;
				break;
			case ActorEffectPos.PrimaryWeapon:
				effectTransform.parent = this.m_primaryWeapon;
				effectTransform.localPosition = Vector3.zero;
				break;
			case ActorEffectPos.SceondWeapon:
				effectTransform.parent = this.m_secondWeapon;
				effectTransform.localPosition = Vector3.zero;
				break;
			case ActorEffectPos.PrefabChest:
				effectTransform.SetParent(this.m_prefabChest);
				effectTransform.localPosition = Vector3.zero;
				break;
			case ActorEffectPos.WorldHead:
				effectTransform.SetParent(this.m_prefabHead);
				effectTransform.localPosition = Vector3.zero;
				break;
			case ActorEffectPos.Hurt:
				effectTransform.parent = ((!(this.m_hurt == null)) ? this.m_hurt : base.transform);
				effectTransform.localPosition = Vector3.zero;
				break;
			// WorldHurt places the effect under the fight back root at the prefab hurt point's
			// world position. The shared reset below then sets its local scale and rotation again.
			case ActorEffectPos.WorldHurt:
				this.AddEffectInWorld(ActorEffectPos.PrefabHurt, effect);
				break;
			case ActorEffectPos.PrefabHurt:
				effect.SetParent(this.m_prefabHurt);
				effectTransform.localPosition = Vector3.zero;
				break;
			case ActorEffectPos.SelfPos:
				effect.SetParent(base.transform);
				effectTransform.localPosition = Vector3.zero;
				break;
			// An unknown position is logged, but the effect is still reset and initialized in
			// place.
			default:
				if (GlobalValue.IsDebug)
				{
					GlobalValue.DebugError("WRONG EFFECT POSTION");
				}
				break;
			}
			effectTransform.localScale = Vector3.one;
			effectTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			effect.InitOnEnable();
			return effect;
		}
		return null;
	}

	/// <summary>
	/// Reparents the effect to the fight scene's back root, so it no longer moves with the actor.
	/// Every case sets a world position except Pos, which sets the local position from GetPosition.
	/// InitOnEnable is not called here.
	/// </summary>
	public void AddEffectInWorld(ActorEffectPos pos, Effect effect)
	{
		if (effect != null)
		{
			Transform effectTransform = effect.transform;
			effect.transform.SetParent(FightManager.GetInstance(null).FightSceneMgr.m_fightBack.transform);
			switch (pos)
			{
			case ActorEffectPos.Head:
				effectTransform.position = this.m_head.position;
				break;
			case ActorEffectPos.Body:
				effectTransform.position = ((!(this.m_hurt == null)) ? this.m_hurt.position : base.transform.position);
				break;
			case ActorEffectPos.Foot:
				effectTransform.position = this.m_foot.position;
				break;
			case ActorEffectPos.Pos:
				effectTransform.localPosition = this.GetPosition();
				break;
			case ActorEffectPos.Hurt:
				effectTransform.position = ((!(this.m_hurt == null)) ? this.m_hurt.position : base.transform.position);
				break;
			case ActorEffectPos.PrefabHurt:
				effectTransform.position = this.m_prefabHurt.transform.position;
				break;
			default:
				if (GlobalValue.IsDebug)
				{
					GlobalValue.DebugError("WRONG EFFECT POSTION");
				}
				break;
			}
			effectTransform.localScale = Vector3.one;
			effectTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}
	}

	/// <summary>
	/// The HUD text stored here is what DestorByOhter later clears and disposes. Its scale is reset
	/// to one.
	/// </summary>
	public void SetHUDText(FightHUDText fightHUDText)
	{
		this.m_fightHUDText = fightHUDText;
		this.m_fightHUDText.transform.localScale = Vector3.one;
	}

	public void PlayActionImmediately(string name)
	{
		this.PlayAction(name);
	}

	public void HideBody()
	{
		base.gameObject.SetActive(false);
	}

	public void ShowBody()
	{
		base.gameObject.SetActive(true);
	}

	/// <summary>
	/// Disables every LODSwitcher under the actor, then applies the quality-based shadow setting.
	/// </summary>
	public void InitComponent()
	{
		foreach (LODSwitcher lodSwitcher in base.GetComponentsInChildren<LODSwitcher>())
		{
			lodSwitcher.enabled = false;
		}
		this.QualityControll();
	}

	/// <summary>
	/// Clears the teardown guard so that a pooled object can be torn down again.
	/// </summary>
	public void Respawn()
	{
		this.m_isDestroy = false;
	}

	public ActorBloodBar GetBloodBar()
	{
		return this.m_bloodBar;
	}

	/// <summary>
	/// The bar stored here is what DestorByOhter later returns to the pool.
	/// </summary>
	public void SetBloodBar(ActorBloodBar bar)
	{
		this.m_bloodBar = bar;
		this.m_bloodBar.transform.localScale = Vector3.one;
	}
}
