/*
 * Gives the object one DOTween rotation shake each time active changes value, using the
 * inspector's duration, per-axis strength, vibrato and randomness.
 */
using UnityEngine;
using DG.Tweening;

public class ShakeTest : MonoBehaviour {
    public bool active = false;
    [SerializeField]
    [Range(0f, 2f)]
    public float duration = 1;
    public int vibrato = 10;
    public float randomness = 90;
    public Vector3 strength = new Vector3(2, 0, 2);
    bool flag = true;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // flag starts true. Setting active true shakes and flips flag to false, and setting active
        // back to false shakes again.
        if (flag == active)
        {
            flag = !flag;
            shake();
        }
	}

    private void shake()
    {
        this.transform.DOShakeRotation(duration, strength, vibrato, randomness);
    }
}
