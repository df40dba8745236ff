/*
 * Plays actions as pre-baked mesh sequences. On the first play, the actor's skinned mesh is
 * swapped for a plain MeshRenderer and MeshFilter. Update then steps through the clip's meshes in
 * 0.033-second frames. Clips are loaded from SequnceRendererManager by m_modelID and chosen by
 * action name. m_curIndex and m_curAnimation hold the playback state that IsAction and IsEnd read.
 */
using UnityEngine;

public class ActorRendererSequnce : ActorRendererBase
{
	public int m_modelID;

	private SequnceAnimation m_animation;

	private SequnceClip m_curAnimation;

	private MeshRenderer m_meshRenderer;

	private MeshFilter m_meshFliter;

	private int m_curIndex;

	private int updateCount;

	private float m_updateTime;

	private bool m_isPause;

	public MeshRenderer MeshRenderer
	{
		get
		{
			return this.m_meshRenderer;
		}
	}

	public override void Awake()
	{
		base.Awake();
	}

	public void EnableSequnce()
	{
		this.m_isPause = false;
		this.BakeNewMesh();
	}

	/// <summary>
	/// Runs once. It takes the first SkinnedMeshRenderer under the actor and switches it to LOD
	/// mesh 1 if it has an LODSwitcher. It then creates a sibling MeshRenderer on layer 8 with the
	/// same material and transform. Finally it disables the skinned renderer and the Animator, so
	/// only the sequence meshes show.
	/// </summary>
	private void BakeNewMesh()
	{
		SkinnedMeshRenderer skinnedMeshRenderer = null;
		if (this.m_meshRenderer != null)
		{
			return;
		}
		foreach (SkinnedMeshRenderer childRenderer in base.transform.GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			skinnedMeshRenderer = childRenderer;
			break;
		}
		if (skinnedMeshRenderer.GetComponent<LODSwitcher>() != null)
		{
			skinnedMeshRenderer.sharedMesh = skinnedMeshRenderer.GetComponent<LODSwitcher>().GetMesh(1);
		}
		MeshRenderer meshRenderer = new GameObject().AddComponent<MeshRenderer>();
		meshRenderer.gameObject.layer = 8;
		MeshFilter meshFilter = meshRenderer.gameObject.AddComponent<MeshFilter>();
		meshRenderer.material = skinnedMeshRenderer.material;
		meshRenderer.transform.SetParent(skinnedMeshRenderer.transform.parent);
		meshRenderer.transform.localScale = new Vector3(1f, 1f, 1f);
		meshRenderer.transform.localPosition = skinnedMeshRenderer.transform.localPosition;
		meshRenderer.transform.rotation = skinnedMeshRenderer.transform.rotation;
		this.m_meshRenderer = meshRenderer;
		this.m_meshFliter = meshFilter;
		skinnedMeshRenderer.enabled = false;
		this.m_animator.enabled = false;
	}

	public override void Update()
	{
		if (this.m_curAnimation != null && !this.m_isPause)
		{
			this.m_updateTime += Time.deltaTime;
			if (this.m_meshRenderer == null)
			{
				this.BakeNewMesh();
			}
			// Uses up the accumulated time in 0.033-second steps, so a long frame advances several
			// meshes. For example, 0.1 s gives three steps and carries 0.001 s over. A non-looping
			// clip clears m_curAnimation at its end, which ends this loop and later updates.
			while (this.m_updateTime > 0.033f && this.m_curAnimation != null)
			{
				this.m_meshFliter.mesh = this.m_curAnimation.Animations[this.m_curIndex];
				this.m_curIndex++;
				if (this.m_curIndex >= this.m_curAnimation.Animations.Count - 1)
				{
					if (this.m_curAnimation.IsLoop)
					{
						this.m_curIndex = 0;
					}
					else
					{
						this.m_curIndex = 0;
						this.m_curAnimation = null;
					}
				}
				this.m_updateTime -= 0.033f;
			}
		}
	}

	/// <summary>
	/// The first call loads the model's clip set and does nothing when m_modelID is 0. Later calls
	/// switch to the named clip from frame 0, unless that clip is already playing. An unknown name
	/// keeps the current clip and logs in debug builds.
	/// </summary>
	protected override void PlayAction(string actionName)
	{
		if (this.m_animation == null)
		{
			if (this.m_modelID != 0)
			{
				this.m_animation = SequnceRendererManager.GetInstance().GetSequneAnimation(this.m_modelID);
				// The first play leaves no clip playing when the model has none of that name.
				this.m_animation.SequnceAnimationDic.TryGetValue(actionName, out this.m_curAnimation);
			}
		}
		else if (this.m_animation.SequnceAnimationDic.ContainsKey(actionName))
		{
			SequnceClip sequnceClip = this.m_animation.SequnceAnimationDic[actionName];
			if (this.m_curAnimation != null && sequnceClip.AnimationName == this.m_curAnimation.AnimationName)
			{
				return;
			}
			this.m_curIndex = 0;
			this.m_curAnimation = sequnceClip;
		}
		else if (GlobalValue.IsDebug)
		{
			GlobalValue.DebugError(string.Format("{0} SequnceAnimator Doesn't Contain any animation Named {1}", base.transform.name, actionName));
		}
	}

	public void SetPause(bool isPause)
	{
		this.m_isPause = isPause;
	}

	public override bool IsAction(string actionName)
	{
		return this.m_curAnimation != null && this.m_curAnimation.AnimationName == actionName;
	}

	/// <summary>
	/// True when nothing is playing or the index is at the clip's last mesh.
	/// </summary>
	public override bool IsEnd(string actionName)
	{
		return this.m_curAnimation == null || this.m_curAnimation.Animations.Count - 1 == this.m_curIndex;
	}
}
