// Stand-in for FSG's Mesh Animator component: records the animation it plays and its speed (nothing is drawn).
using UnityEngine;

namespace FSG.MeshAnimator
{
	public class MeshAnimator : MonoBehaviour
	{
		public float speed = 1;
		/// <summary>The name of the animation last played.</summary>
		public string currentAnimation;

		public void Play(string animationName) { currentAnimation = animationName; }
	}
}
