/*
 * Plays actions by name through a MeshAnimator; Pause sets its speed to 0 and Resume sets it back
 * to 1. IsEnd and IsAction here return false, so completion cannot be detected through this
 * renderer.
 */
using FSG.MeshAnimator;
using UnityEngine;

public class ActorRendererMesh : ActorRendererBase
{
	public MeshAnimator m_meshAnimator;

	public int m_modelID;

	private MeshRenderer m_meshRenderer;

	private bool m_isPause;

	public override void Awake()
	{
		base.Awake();
	}

	public override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Does not call the base method, so queued action names are not cleared here.
	/// </summary>
	protected override void PlayAction(string actionName)
	{
		if (this.m_meshAnimator != null)
		{
			this.m_meshAnimator.Play(actionName);
		}
	}

	public override void Pause()
	{
		this.m_isPause = true;
		this.m_meshAnimator.speed = ((!this.m_isPause) ? 1f : 0f);
	}

	public override void Resume()
	{
		this.m_isPause = false;
		this.m_meshAnimator.speed = 1f;
	}

	public override bool IsEnd(string actionName)
	{
		return false;
	}

	public override bool IsAction(string actionName)
	{
		return false;
	}
}
