using UnityEngine;
using System.Collections.Generic;
using SLua;

[SLua.CustomLuaClass]
public class AppEngine : CSingletonMonoBehaviour<AppEngine>, IEventReceiver
{
    static FpsWatcher RenderWatcher { get; set; }

    bool ShowFps = false;

    public bool m_hasInit = false;

    public bool m_isTestFight = false;

    public ResUrlType ResoureUrl;

    Launcher m_launcher;
    public Launcher Launcher
    {
        set
        {
            m_launcher = value;
        }
        get
        {
            return m_launcher;
        }
    }

    public static AppEngine LuaInstance()
    {
        return CSingletonMonoBehaviour<AppEngine>.Instance;
    }

    public bool IsResEidtor()
    {
             return false;
    }

    public string GetResUrl()
    {
        switch (ResoureUrl)
        {
            case ResUrlType.Inner:
                return "http://192.168.1.100/es/android_down";
            case ResUrlType.Outer:
#if IOS_PLATFORM
                return "http://download.game.example/ios{0}";
#else
                 return "http://download.game.example/android{0}";
#endif
            default:
#if IOS_PLATFORM
                return "http://download.game.example/ios{0}";
#else
                 return "http://download.game.example/android{0}";
#endif
        }
    }

    public void InitEngine()
    {
        if (m_hasInit)
        {
            return;
        }

        Launcher.BuglyInit();

        Helpshift.HelpshiftSdk.getInstance().install("YOUR_HELPSHIFT_API_KEY",
            "YOUR_HELPSHIFT_DOMAIN",
            "YOUR_HELPSHIFT_APP_ID");

		//每次游戏进来后先记录
		EventRecordManager.GetInstance().Init();
		EventRecordManager.GetInstance().SendDlogUrlEvent(10011);

        Application.targetFrameRate = 30;

        EventManager.GetInstance().RegisterEventReceiver(this, (int)EventID.ASSET_TEXTURE_LOADER_OVER);
        EventManager.GetInstance().RegisterEventReceiver(this, (int)EventID.ReloadMainInterface);

		CSharpUtils.SetDefaultSetting();

        UpdatorManager.GetInstance().Initialize();

        luaSvr = new LuaSvr();

        LuaSvr.mainState.loaderDelegate = CSingletonMonoBehaviour<AssetManager>.Instance.LoadLuaScriptForSingleAB;
        LuaSvr.mainState.errorDelegate = CSingletonMonoBehaviour<AssetManager>.Instance.LuaScriptErrorReport;
    }

    public void playVideo()
    {
        if(Launcher != null)
            Launcher.PlayVideo();
    }
    public static float timeStarted = 0.0f;
    public void StartGameLogic()
    {
        timeStarted = Time.realtimeSinceStartup;
        CSingletonMonoBehaviour<AssetBundleManager>.Instance.InitManifest();
      
        AssetManager.LoadAllShader();

        CSingletonMonoBehaviour<TextureManage>.CreateInstance();
        ResourcePoolManager.GetInstance().Initialize();

        if (IsResEidtor())
        {
            TextureLoadOver();
        }
    }

    public void TextureLoadOver()
    {
        //texture load completed, start load lua
        LoadAudioEngine();
		EventRecordManager.GetInstance().SendDlogUrlEvent(10016, timeStarted);
        timeStarted = Time.realtimeSinceStartup;
        StartLuaMachine();
    }

    public void OnEvent(GameEvent e)
    {
        int type = e.GetEventType();
        if (type == (int)EventID.ASSET_TEXTURE_LOADER_OVER)
        {
            TextureLoadOver();
        }
        else if (type == (int)EventID.ReloadMainInterface)
        {
            RequestToReloadScene();
        }
    }

    void StartLuaMachine()
    {
        luaSvr.init(null, () =>
            {
                if (!m_isTestFight)
                {
                    luaSvr.start("Launcher");
                }
                LuaMachineComplete();
            }, LuaSvrFlag.LSF_BASIC | LuaSvrFlag.LSF_EXTEND);
    }

    void LoadAudioEngine()
    {
        GameObject AudioController = AssetManager.LoadPrefab("AudioController");
        if (AudioController != null)
        {
            AudioController.transform.SetParent(gameObject.transform);
        }
    }

    void LuaMachineComplete()
    {
        m_hasInit = true;
    }

    protected virtual void Update()
    {
        if (ShowFps)
        {
            if (RenderWatcher == null)
            {
                RenderWatcher = new FpsWatcher();
            }
            RenderWatcher.OnUIUpdate();
        }
            Singleton<NetCenter>.Instance.Update();
            NetChecker.instance.CheckNetStatus();
            
    }
	
    void FixedUpdate()
    {
            Singleton<NetCenter>.Instance.FixedUpdate();
    }
    int scaleWidth = 0;
    int scaleHeight = 0;
    public void setDesignContentScale()
    {
        if(scaleWidth == 0 && scaleHeight == 0)
        {
            int width = Screen.currentResolution.width;
            int height = Screen.currentResolution.height;

            // 例如 高度720  宽度 1280        
            int width_set = 1280;
            int height_set = 720;
            float width_height_ratio_set = width_set / (float)height_set;
            float width_height_ratio_inDevice = width / (float)height;
        
            // 手机设备的比例 一般是<= 720p 游戏的比例  如果手机比例小 要增大游戏的分辨率
            if (width_height_ratio_set < width_height_ratio_inDevice)
            {
               width_set = Mathf.FloorToInt(height_set * width_height_ratio_inDevice);            
            }
            else if (width_height_ratio_set > width_height_ratio_inDevice)
            {
               height_set = Mathf.FloorToInt(width_set / width_height_ratio_inDevice);
            }

            // 例如 720p 1080p的游戏 要改变成720p的范围 缩放率 1280 / 1920
            float ratio = width_set / (float)width;
            if (ratio < 1)
            {
                scaleWidth = width_set;
                scaleHeight = height_set;             
            }
        }

        if (scaleWidth > 0 && scaleHeight > 0)
        {
            if(scaleWidth % 2 == 0)
                scaleWidth++;
            else
                scaleWidth--;

            Screen.SetResolution(scaleWidth, scaleHeight, true);
        }
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
        }
        else
        {
            // 用户暴力切换前后段 会把设置的分辨率返回到 系统分辨率 这里做二次设置
            // Setting a screen resolution and then clicking Home. Restoring the app returns it to Maximum resolution.
            // Original Unity bug which was resolved at 2019.1.0f3 Unity branch but unfortunately depends on a Xcode fix.           
            setDesignContentScale();
        }
    }

    public void OnApplicationFocus(bool hasFocus)
    {
        if (m_hasInit && !IsResEidtor())
        {
            if (hasFocus)
            {
                LuaSvr.mainState.doString("__G__ENTER__FOREGROUND__()");
                SDKInterface.Instance.CleanNotification();
            }
            else
            {
                LuaSvr.mainState.doString("__G__ENTER__BACKGROUND__()");
            }
        }
    }

    public void OnApplicationQuit()
    {
        if (m_isHelpLogin)
        {
            Helpshift.HelpshiftSdk.getInstance().logout();
            Debug.Log("OnApplicationQuit,注销helpshift登录的账号");
        }

        EventManager.GetInstance().UnRegisterEventReceiver(this, (int)EventID.ASSET_TEXTURE_LOADER_OVER);
        EventManager.GetInstance().UnRegisterEventReceiver(this, (int)EventID.ReloadMainInterface);
        //先退出
        Singleton<NetCenter>.Instance.StopNetCenter();
        CSingletonMonoBehaviour<DownloadManager>.Instance.SaveResGroupInfo();
    }

    private bool m_isHelpLogin = false;

    public void LoginHelpshift(string playerID = "")
    {
        if(!m_isHelpLogin)
        {
            string strUniqueID = SDKInterface.Instance.GetUniqueIdentifier() + "-" + playerID;

            Debug.Log("helpshift传入玩家id = " + strUniqueID);

            Helpshift.HelpshiftUser loggedInUserInstance = new Helpshift.HelpshiftUser.Builder(strUniqueID, string.Empty).setName(string.Empty).build();
            Helpshift.HelpshiftSdk.getInstance().login(loggedInUserInstance);

            m_isHelpLogin = true;
        }
    }

	public void ShowFAQs(string content)
	{
		if(content.Length > 0)
		{
			Dictionary<string, object> tempDic = new Dictionary<string, object>();
			string[] splitStr =  content.Split('=');
			for (int ii = 0 ;ii < splitStr.Length / 2;++ii)
			{
				tempDic.Add(splitStr[2 * ii], splitStr[2 * ii + 1]);
			}

			Helpshift.HelpshiftSdk.getInstance().showFAQs(tempDic);
		}
		else
		{
			Helpshift.HelpshiftSdk.getInstance().showFAQs();
		}

	}

	public void ShowConversation(string content)
	{
		if(content.Length > 0)
		{
			Dictionary<string, object> tempDic = new Dictionary<string, object>();
			string[] splitStr =  content.Split('=');
			for (int ii = 0 ;ii < splitStr.Length / 2;++ii)
			{
				tempDic.Add(splitStr[2 * ii], splitStr[2 * ii + 1]);
			}

			Helpshift.HelpshiftSdk.getInstance().showConversation(tempDic);
		}
		else
		{
			Helpshift.HelpshiftSdk.getInstance().showConversation();
		}
	}

    protected static LuaSvr luaSvr;
    public LuaState GetLuaState()
    {
        return LuaSvr.mainState;
    }

    public LuaSvr GetLuaSvr()
    {
        return luaSvr;
    }

    public void RequestToReloadScene()
    {
        CsharpCallLuaMgr.instance.Call("CallReEnterMainSceneConfirm", null);
    }

    public void IPConvert(System.Action IPConvertFinished)
    {
        string stored_ip = UserDefault.getInstance().getStringForKey("IPConvertKey", string.Empty);
        float startTime = Time.realtimeSinceStartup;
        string current_ip = CSharpUtils.GetUrlIP(GetUserCenter());
        
        if(string.IsNullOrEmpty(current_ip))
        {
			startTime = Time.realtimeSinceStartup;
			EventRecordManager.GetInstance().SendDlogUrlEvent(21027, startTime, 1);
			System.Action<int> action = (time) =>
			{
				if(time == -1)
				{
					UserDefault.getInstance().setStringForKey("IPConvertKey", string.Empty);
                    IPConvertFinished();
					EventRecordManager.GetInstance().SendDlogUrlEvent(21026, startTime, 6);
				}
				else
                {
					IPConvertFinished();
					EventRecordManager.GetInstance().SendDlogUrlEvent(21026, startTime, 5);
				}
            };
            PingTool ipcheck = PingTool.CreatePing(stored_ip, action);
            ipcheck.StartCheckPing();
        }
        else
        {
			EventRecordManager.GetInstance().SendDlogUrlEvent(21027, startTime, 0);
			startTime = Time.realtimeSinceStartup;
			if(string.IsNullOrEmpty(stored_ip))
            {
                Debug.Log("如果本地还没有存过ip,用新的ip " + current_ip);
                UserDefault.getInstance().setStringForKey("IPConvertKey", current_ip);
                IPConvertFinished();
				EventRecordManager.GetInstance().SendDlogUrlEvent(21026, startTime, 0);
            }
            else
            {
                if(stored_ip == current_ip)
                {
                    Debug.Log("存储ip和当前ip相同的话直接使用 " + stored_ip);
                    IPConvertFinished();
					EventRecordManager.GetInstance().SendDlogUrlEvent(21026, startTime, 1);
                }
                else
                {
                    System.Action<int> action = (time) =>
                    {
                        if(time == -1)
                        {
                            Debug.Log("老ip ping失败了,用新的 " + current_ip);
                            UserDefault.getInstance().setStringForKey("IPConvertKey", current_ip);
                            IPConvertFinished();
							EventRecordManager.GetInstance().SendDlogUrlEvent(21026, startTime, 2);
                        }
                        else
                        {
                            Debug.Log("老ip ping成功的情况下去和新的对比延迟current_ip = " + current_ip);
                            System.Action<int> actionnew = (timenew) =>
                            {
                                if(timenew != -1 && timenew <= time)
                                {
                                    Debug.Log("新ip延迟小,用新的 " + current_ip);
                                    UserDefault.getInstance().setStringForKey("IPConvertKey", current_ip);
									EventRecordManager.GetInstance().SendDlogUrlEvent(21026, startTime, 3);
                                }
                                else
                                {
                                    Debug.Log("老ip延迟小,用原来的 " + stored_ip);
									EventRecordManager.GetInstance().SendDlogUrlEvent(21026, startTime, 4);
                                }
                                IPConvertFinished();
                            };
                            PingTool current_ip_Ping = PingTool.CreatePing(current_ip, actionnew);
                            current_ip_Ping.StartCheckPing();
                        }
                    };
                    PingTool stored_ip_Ping = PingTool.CreatePing(stored_ip, action);
                    stored_ip_Ping.StartCheckPing();
                }
            }
        }
    }

    public void SetLoadingBarPercent(Launcher.LauncherText txt, int percent, float interval, bool restart = false, System.Action act = null, bool finishHide = false)
    {
        Launcher.SetTip(txt);
        Launcher.SetLoadingBarPercent(percent, interval, restart, act, finishHide);
    }

    public void EndAllProgress()
    {
        if (Launcher == null)
        {
            return;
        }
		SetLoadingBarPercent(Launcher.LauncherText.None, 100, 0.8f);
    }
    public void ShowTestConfigWindow(LuaFunction lua)
    {
        TestConfigWindow window = new TestConfigWindow();
        window.ShowPackWindow(GameObject.Find("UIROOTSYSTEM"), null, lua);
    }

    public static bool IsDebugMode()
    {
        return false;
    }

    public static int GetServerListUrl()
    {
        //取什么样版本查询列表
        return (int)GameConst.ServerListUrl.Online;
    }

    public static int GetChargeState()
    {
        //取什么样的充值状态？
        return (int)GameConst.ChargeState.GooglePlay;
    }

    public static int GetLoginFlow()
    {
        //取什么样的登录方式？
        return (int)GameConst.LoginFlow.Guest;
    }

    public static int GetLoginSever()
    {
        //取什么样的登录服务器？
        return (int)GameConst.LoginSever.Online_NA;
    }

    public static bool GetSkipGuide()
    {
        return false;
    }

    public static string GetUserCenter()
    {
        switch (GetLoginSever())
        {
            case (int)GameConst.LoginSever.Local:
                return "203.0.113.10";
            case (int)GameConst.LoginSever.Online_Test:
                return "203.0.113.20:18080";
            case (int)GameConst.LoginSever.Online_NA:
                return "usercenter.game.example";
        }
        return "203.0.113.10";
    }

    public static string GetUserCenterIP()
    {
        string stored_ip = UserDefault.getInstance().getStringForKey("IPConvertKey", string.Empty);
        switch (GetLoginSever())
        {
            case (int)GameConst.LoginSever.Local:
            case (int)GameConst.LoginSever.Online_Test:
                return GetUserCenter();
            case (int)GameConst.LoginSever.Online_NA:
                return !string.IsNullOrEmpty(stored_ip) ? stored_ip + ":18080" : GetUserCenter() + ":18080";
        }
        return GetUserCenter();
    }

    public static string GetCheckForceUpdate()
    {
        switch (GetLoginSever())
        {
            case (int)GameConst.LoginSever.Online_NA:
                return "http://download.game.example/version/android.txt";
        }
        return "http://download.game.example/versionTest/android.txt";
    }


    public struct ConfigContent
    {
        public int value;
        public string des;
        public ConfigContent(int v, string d)
        {
            value = v;
            des = d;
        }
    }

    public enum ConfigIndex
    {
        ServerType = 0,
        LoginFlow = 1,
        Charge = 2,
        ServerList = 3,
        Guide = 4,
    }

    private static Dictionary<ConfigIndex, int> m_Configs = new Dictionary<ConfigIndex, int>();

    public static void ReadConfig()
    {
        string str = UserDefault.getInstance().getStringForKey("ConfigSetting", string.Empty);
        if (!string.IsNullOrEmpty(str))
        {
            string[] strArr = str.Split('=');
            System.Array configArr = System.Enum.GetValues(typeof(AppEngine.ConfigIndex));
            foreach (AppEngine.ConfigIndex item in configArr)
            {
                AppEngine.SaveConfig(item, int.Parse(strArr[(int)item]));
            }
        }
    }

    public static void SaveConfig()
    {
        System.Array configArr = System.Enum.GetValues(typeof(AppEngine.ConfigIndex));
        string configStr = string.Empty;
        foreach (AppEngine.ConfigIndex item in configArr)
        {
            int curValue = SaveConfig(item);
            if (string.IsNullOrEmpty(configStr))
            {
                configStr = System.Convert.ToString(curValue);
            }
            else
            {
                configStr = configStr + "=" + curValue.ToString();
            }
        }
        Debug.Log("configstr = " + configStr);
        UserDefault.getInstance().setStringForKey("ConfigSetting", configStr);
    }

    public static int SaveConfig(ConfigIndex ci, int value = -1)
    {
        if (value == -1)
        {
            value = GetConfigValue(ci);
        }

        if (!m_Configs.ContainsKey(ci))
        {
            m_Configs.Add(ci, value);
        } else
        {
            m_Configs[ci] = value;
        }
        Debug.Log(ci + " 对应的值为 " + GetConfigDes(ci) + " value = " + value);
        return value;
    }

    
    public static int GetConfigValue(ConfigIndex ci)
    {
        ConfigContent c = GetConfig(ci);
        return c.value;
    }

    public static string GetConfigDes(ConfigIndex ci)
    {
        ConfigContent c = GetConfig(ci);
        return c.des;
    }

    public static ConfigContent GetConfig(ConfigIndex ci)
    {
        int value = 0;
        string des = string.Empty;
        bool hasCfg = m_Configs.ContainsKey(ci);

        switch (ci)
        {
            default:
            case ConfigIndex.ServerType:
                value = hasCfg ? m_Configs[ci] : (int)GameConst.LoginSever.Online_NA;
                des = ((GameConst.LoginSever)value).ToString();
                break;
            case ConfigIndex.LoginFlow:
                value = hasCfg ? m_Configs[ci] : (int)GameConst.LoginFlow.Guest;
                des = ((GameConst.LoginFlow)value).ToString();
                break;
            case ConfigIndex.Charge:
                value = hasCfg ? m_Configs[ci] : (int)GameConst.ChargeState.GooglePlay;
                des = ((GameConst.ChargeState)value).ToString();
                break;
            case ConfigIndex.ServerList:
                value = hasCfg ? m_Configs[ci] : (int)GameConst.ServerListUrl.Online;
                des = ((GameConst.ServerListUrl)value).ToString();
                break;
            case ConfigIndex.Guide:
                value = hasCfg ? m_Configs[ci] : (int)GameConst.Guide.NOSKIP;
                des = "跳过新手引导";
                break;
        }
        return new ConfigContent(value, des);
    }

    private static Dictionary<ConfigIndex, List<int>> m_configKV = new Dictionary<ConfigIndex, List<int>>();
    public static void initDic()
    {
        if (m_configKV.Count > 0)
        {
            return;
        }
        System.Array configArr = System.Enum.GetValues(typeof(AppEngine.ConfigIndex));
        foreach (AppEngine.ConfigIndex item in configArr)
        {
            if (!m_configKV.ContainsKey(item))
            {
                List<int> tmpList = new List<int>();
                switch (item)
                {
                    default:
                    case ConfigIndex.ServerType:
                        tmpList.Add((int)GameConst.LoginSever.Local);
                        tmpList.Add((int)GameConst.LoginSever.Online_Test);
                        tmpList.Add((int)GameConst.LoginSever.Online_NA);
                        break;
                    case ConfigIndex.LoginFlow:
                        tmpList.Add((int)GameConst.LoginFlow.Facebook);
                        tmpList.Add((int)GameConst.LoginFlow.Guest);
                        break;
                    case ConfigIndex.Charge:
                        tmpList.Add((int)GameConst.ChargeState.NoPay);
                        tmpList.Add((int)GameConst.ChargeState.GooglePlay);
                        break;
                    case ConfigIndex.ServerList:
                        tmpList.Add((int)GameConst.ServerListUrl.Online);
                        tmpList.Add((int)GameConst.ServerListUrl.Local);
                        break;
                    case ConfigIndex.Guide:
                        tmpList.Add((int)GameConst.Guide.NOSKIP);
                        tmpList.Add((int)GameConst.Guide.SKIP);
                        break;
                }
                m_configKV.Add(item, tmpList);
            }
        }
    }

    public static int GetIndex(ConfigIndex item)
    {
        int id = GetConfigValue(item);
        if (m_configKV.ContainsKey(item))
        {
            List<int> tmp = m_configKV[item];
            return tmp.IndexOf(id);
        }
        return 0;
    }

    /// <summary>
    /// The values allowed for the config, in stepping order; initDic must have run.
    /// </summary>
    public static List<int> GetConfigValues(ConfigIndex item)
    {
        return m_configKV[item];
    }

    public class GameFlow
    {
        public const int IM_SDK = 2;
    }

    public enum ResUrlType
    {
        Editor,
        Local,
        Outer,
        Inner
    }
}
