using UnityEngine;

/// <summary>
/// ButtonClick reads hero from the instance on "Canvas".
/// </summary>
public class HeroAnimationTest : MonoBehaviour {
    public GameObject hero;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
