/*
 * Shrinks the scale captured in Awake by screenAspect/(1136/640) when the screen is narrower than
 * 1136:640, e.g. 4:3 gives 1.333/1.775 ≈ 0.75; wider screens keep the original scale.
 */
using UnityEngine;

public class UIParticleScale : MonoBehaviour {
	private Vector3 beginScale = Vector3.one;
	void Awake () 
	{
		beginScale = this.transform.localScale;
	}

	void Start()
	{
		float width = 1136;
		float height = 640;

		float iPadAspect = width / height;

		//scarecrow-iphonex比例
		float scarecrowAspect = ((float)Screen.width) / Screen.height;
		if (scarecrowAspect < iPadAspect)
		{
			float scale = scarecrowAspect / iPadAspect;
			transform.localScale = beginScale * scale;
		}
		else
		{
			transform.localScale = beginScale;
		}
	}
}
