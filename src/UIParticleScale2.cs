using UnityEngine;

public class UIParticleScale2 : MonoBehaviour {

	// Update is called once per frame
	Vector3 scale = Vector3.one;
	/// <summary>
	/// Each frame copies the parent's y scale into z, keeping x and y.
	/// </summary>
	void Update () {
		scale = transform.localScale;
		scale.z = transform.parent.localScale.y;
		transform.localScale = scale;
	}
}
