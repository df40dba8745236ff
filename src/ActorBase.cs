// The fight actor and its state controller, which drive the actor's renderer.
using UnityEngine;

/// <summary>
/// A fighter: the renderer that shows it and the controller that changes its state.
/// </summary>
public class ActorBase
{
    private ActorController m_controller;

    public ActorBase(ActorRendererBase renderer)
    {
        m_controller = new ActorController(renderer);
        if (renderer != null)
        {
            renderer.BindActor(this);
        }
    }

    public ActorController GetController()
    {
        return m_controller;
    }
}

public class ActorController
{
    private ActorRendererBase m_renderer;

    private ActionState m_state = ActionState.Unknown;

    public ActorController(ActorRendererBase renderer)
    {
        m_renderer = renderer;
    }

    /// <summary>
    /// Plays the state's action at once; a state already current is replayed only when forced. A
    /// non-empty actionName is played instead of the state's own action.
    /// </summary>
    public void ChangeStateImmediately(ActionState state, bool force, string actionName)
    {
        if (state == m_state && !force)
        {
            return;
        }
        m_state = state;
        if (m_renderer == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(actionName))
        {
            m_renderer.PlayAction(state);
        }
        else
        {
            m_renderer.PlayActionImmediately(actionName);
        }
    }

    public void ChangeToOriginalColor()
    {
        if (m_renderer != null)
        {
            m_renderer.SetColor(Color.white);
        }
    }
}
