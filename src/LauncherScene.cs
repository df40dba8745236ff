/*
 * Shows launcher progress messages in a scene Text object. Awake registers this receiver for event
 * types 90000 to 90007, reads the tips table from the config manager and finds the "Text" object.
 * Each event looks up the tip "t" plus its type and writes it to that text, hiding the text on
 * 90007. OnDestroy removes the same registrations.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using AssemblyCSharp;

public class LauncherScene : MonoBehaviour, iScene, IEventReceiver
{

    private Text progressText;

    void Awake()
    {
        InitScene();
    }

    public void InitScene()
    {
        RegisterEvent();
        LoadAssets();
        LoadUI();
        PlayBGM();
        LoadLua();
    }

    public void RegisterEvent()
    {
        FightManager.GetInstance().EventMgr.RegisterEventReceiver(this, 90000);
        FightManager.GetInstance().EventMgr.RegisterEventReceiver(this, 90001);
        FightManager.GetInstance().EventMgr.RegisterEventReceiver(this, 90002);
        FightManager.GetInstance().EventMgr.RegisterEventReceiver(this, 90003);
        FightManager.GetInstance().EventMgr.RegisterEventReceiver(this, 90004);
        FightManager.GetInstance().EventMgr.RegisterEventReceiver(this, 90005);
        FightManager.GetInstance().EventMgr.RegisterEventReceiver(this, 90006);
        FightManager.GetInstance().EventMgr.RegisterEventReceiver(this, 90007);
    }

    public void LoadAssets()
    {
        tipsDic = ConfigFileMgr.Instance.ParseLauncherTipXML();
    }


    public void LoadUI()
    {
        // The scene needs an active object named "Text" with a Text component; otherwise the next
        // line throws.
        GameObject progressTextObj = GameObject.Find("Text");
        progressText = progressTextObj.GetComponent<Text>();
    }

    public void PlayBGM()
    {

    }

    public void LoadLua()
    {

    }




    #region 事件处理
    Dictionary<string, string> tipsDic;
    /// <summary>
    /// Event 90003 looks up "t90003"; types without a tip are ignored.
    /// </summary>
    public void OnEvent(GameEvent e)
    {
        string des;
        int type = e.GetEventType();
        string key = "t" + type;
        if (tipsDic.TryGetValue(key, out des))
        {
            if (type == 90001 || type == 90005)
            {
                // For 90001 and 90005 the tip is a format string: a tip "Loading {0}" with first
                // parameter 42 becomes "Loading 42".
                des = string.Format(des, e.GetParamDataByIndex(0));
            }
            UpdateProgress(type, des);
        }
    }

    void UpdateProgress(int type, string content)
    {
        progressText.text = content;
        // Once hidden, later events still change the text but it stays hidden.
        if (type == 90007)
        {
            progressText.gameObject.SetActive(false);
        }
    }

    #endregion

    public void OnDestroy()
    {
        // One removal per type registered in RegisterEvent.
        FightManager.GetInstance().EventMgr.UnRegisterEventReceiver(this, 90000);
        FightManager.GetInstance().EventMgr.UnRegisterEventReceiver(this, 90001);
        FightManager.GetInstance().EventMgr.UnRegisterEventReceiver(this, 90002);
        FightManager.GetInstance().EventMgr.UnRegisterEventReceiver(this, 90003);
        FightManager.GetInstance().EventMgr.UnRegisterEventReceiver(this, 90004);
        FightManager.GetInstance().EventMgr.UnRegisterEventReceiver(this, 90005);
        FightManager.GetInstance().EventMgr.UnRegisterEventReceiver(this, 90006);
        FightManager.GetInstance().EventMgr.UnRegisterEventReceiver(this, 90007);
    } 
}
