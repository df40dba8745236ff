/*
 * Scene component whose Start calls InitScene, which calls the empty LoadUI, PlayBGM and LoadLua
 * in order.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using SLua;
using DG.Tweening;

public class WorldMapScene : MonoBehaviour, iScene
{
    void Start()
    {
        InitScene();
    }

    void Update()
    {

    }

    public void InitScene()
    {
        LoadUI();
        PlayBGM();
        LoadLua();
    }

    public void LoadUI() 
    {
    }

    public void PlayBGM()
    {
    }

    public void LoadLua()
    {
    }

    public void OnDestroy()
    {
    }
}
