/*
 * Plays named animation states on one hero object, found at Start through the HeroAnimationTest
 * component on the object named Canvas. Each public method passes a fixed state name to play.
 */
using UnityEngine;

public class ButtonClick : MonoBehaviour {
    private GameObject hero;
	// Use this for initialization
	void Start () {
        GameObject canvas = GameObject.Find("Canvas");
        HeroAnimationTest heroAnimationTest = canvas.GetComponent<HeroAnimationTest>();
        hero = heroAnimationTest.hero;
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void attack()
    {
        play("Attack");
    }

    public void skill01()
    {
        play("Skill01");
    }

    public void skill02()
    {
        play("Skill02");
    }

    public void skill03()
    {
        play("Skill03");
    }

    public void dead()
    {
        play("Dead");
    }

    /// <summary>
    /// The Animator is looked up again on every call, and the state name is passed to Play as
    /// given.
    /// </summary>
    private void play(string name)
    {
        Animator anim = hero.GetComponent<Animator>();
        anim.Play(name);
    }
}
