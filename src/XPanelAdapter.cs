using UnityEngine;
using UnityEngine.UI;

public class XPanelAdapter : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
}
