using UnityEngine;

/// <summary>
/// ButtonClick2 reads objs from the instance on the object named "Canvas".
/// </summary>
public class AnimationObjects : MonoBehaviour {
    public GameObject[] objs;
	// Use this for initialization
	void Start () {
	
    }

	// Update is called once per frame
	void Update () {
	
    }
}
