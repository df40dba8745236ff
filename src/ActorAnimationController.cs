/*
 * Passes an animation callback to the bound actor's controller, which switches straight into the
 * BigOneLoop state. SetController must run before the callback fires.
 */
using UnityEngine;

public class ActorAnimationController : MonoBehaviour
{
  private ActorBase m_actor;
  public ActorAnimationController SetController(ActorBase actor)
  {
    m_actor = actor;

    return this;
  }

  public void BinOnePreFinished()
  {
    m_actor.GetController().ChangeStateImmediately(ActionState.BigOneLoop, true, string.Empty);
  }

}
