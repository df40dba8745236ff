/*
 * Plays the same named animation state on every object in the array held by the AnimationObjects
 * component on the Canvas object, so all of them switch together when a public method is called.
 */
using UnityEngine;

public class ButtonClick2 : MonoBehaviour {


    private GameObject[] objs;
	// Use this for initialization
	void Start () {
        GameObject canvas = GameObject.Find("Canvas");
        AnimationObjects animationObjs = canvas.GetComponent<AnimationObjects>();
        objs = animationObjs.objs;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    public void attack()
    {
        play("Attack");    
    }
    
    public void skill()
    {
        play("Skill"); 
    }
    public void dead1()
    {
        play("Dead1");

    }
    public void dead2()
    {
        play("Dead2");
    }

    public void move()
    {
        play("Move");
    }

    private void play(string name)
    {
        // Objects are played in array order within one call, and each needs an Animator component.
        foreach (GameObject obj in objs)
        {
            Animator anim = obj.GetComponent<Animator>();
            anim.Play(name);
        }
    }
}
