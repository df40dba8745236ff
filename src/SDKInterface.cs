/*
 * Defines the abstract platform-SDK component that Lua scripts reach through SLua, plus the
 * account flow that every subclass shares. Login starts in LoginCheck, which reads the stored
 * login type and routes to a guest, platform or third-party path. Each path sets luaFunc and the
 * platform fields, then SendLoginRequest asks the user center over HTTP for an account, and
 * LoginResult resends until a non-empty reply reaches luaFunc. Binding follows the same pattern
 * through RequestBindID, SendBindRequest and BindResult. luaFunc, platformId, m_plattype,
 * tryLoginCount and _httpClient are shared, so a request started before the previous one answers
 * replaces its callback and client.
 */
using UnityEngine;
using SLua;
using System.Collections.Generic;
using DG.Tweening;
using System;
using Facebook;
using Facebook.Unity;

[SLua.CustomLuaClassAttribute()]
public abstract class SDKInterface :MonoBehaviour {

	/// <summary>
	/// Counts consecutive empty replies from the user center; login and bind share it and reset it
	/// to 0 on success.
	/// </summary>
	protected int tryLoginCount = 0;
	/// <summary>
	/// Callback for whichever login, bind or Facebook request ran last; each new request overwrites
	/// it.
	/// </summary>
	protected  LuaFunction luaFunc;
	protected LuaFunction allIAPInfoLuaFunc;
	protected LuaFunction verifyLuaFunc;
	protected LuaFunction pushTokenLuaFunc;
	protected string payVerifyHttp;
	/// <summary>
	/// Realtime at which the current HTTP request was sent, logged with the status in the result
	/// handlers.
	/// </summary>
	private float m_lastTime = 0;
	
	public int PlayId;
	private static SDKInterface _instance;

	//有SDK登录限制的SDK模块implement
	public abstract  void Init(LuaFunction allInfos,LuaFunction verify);//IAP init

	public abstract  void Login(LuaFunction callback);//Login the SDK
	
	public abstract void LoginCustom(string customData);
	
	public abstract void SwitchLogin();
	
	public abstract bool Logout();
	
	public abstract bool ShowAccountCenter();
	
	public abstract bool SDKExit();
	
	public abstract bool IsSupportExit();

	public abstract bool IsSupportAccountCenter();

	public abstract bool IsSupportLogout();

	public abstract void RequstGoogleLogin(LuaFunction callback);

	public abstract void Pay(string jsonData);//support multi pay

	public  abstract void Pay(string productId,int shopId,int playId ,string verifyHttp);//support multi pay
	
	public abstract  void GetAllProductsInfoBack(string info);//ios and android
	
	public abstract  void PayProductCallback(string info);//ios and android
	
	//推送模块
	public abstract void RegisterForNotifications(LuaFunction luaFunc);

	public abstract void NotificationMessage(string message, int second,bool isRepeatDay);

	public abstract void CleanNotification();

	public abstract void RemoteNotificationTokenCallback(string _token);
	
	//版本更新模块

	public abstract string GetNotifyPushToken();

	public abstract string GetBundleVersion();
	

	//帐号模块
	public static SDKInterface Instance {
		get {
			// The first access creates a GameObject named SDKMgr carrying the Google subclass,
			// whatever the platform; later accesses return the same component.
			if(_instance == null)
			{
				_instance = new GameObject("SDKMgr",typeof(SDKInterfaceGoogle)).GetComponent<SDKInterfaceGoogle>();
			}
			// Runs on every access, keeping the object alive across scene loads.
			DontDestroyOnLoad(_instance);
			return _instance;
		}
	}
	/// <summary>
	/// Account fields filled by the login and bind entry points and read when the request URLs are
	/// built.
	/// </summary>
	protected string platformId = string.Empty;
	protected string m_plattype = string.Empty;
	protected string m_ileadid = string.Empty;
	protected string token = string.Empty;
	/// <summary>
	/// Filled by GetBundleVersion in the subclasses; the getters below call it lazily while their
	/// field is still empty.
	/// </summary>
	protected string AppID = string.Empty;
	protected string ChannelID = string.Empty;   
	protected  string StoreLink = string.Empty;
	protected string UpdLink = string.Empty; 
	protected  string clientVer = string.Empty;
	protected  string checkVersion = string.Empty;


	#region U office Login
	private  ClientAsyncHttp _httpClient;
    /// <summary>
    /// Shows a waiting layer, takes the platform id from the part of the stored ThirdSDKID value
    /// before the first '|', maps the stored login type to a plattype and requests the account.
    /// </summary>
    public void LoginThird(LuaFunction callback)
    {		
		CsharpCallLuaMgr.instance.CallLuaFun("include(\"WaitingLayer\").startWait(99)");
		luaFunc = callback;	
		platformId = GetThirdSDKID();
		
		m_plattype = GetPlattype(GetLoginType());
		SendLoginRequest();
    }
	
	/// <summary>
	/// Leaves platformId as it is and sends an empty plattype, because GetPlattype maps Guest to an
	/// empty string.
	/// </summary>
	public void LoginUDID(LuaFunction callback)
    {		
		CsharpCallLuaMgr.instance.CallLuaFun("include(\"WaitingLayer\").startWait(99)");
		luaFunc = callback;	
		m_plattype = GetPlattype((int)GameConst.LoginType.Guest);
		SendLoginRequest();
    }
	
	/// <summary>
	/// Advances the loading bar to a random 90 to 97 percent, then dispatches on the stored login
	/// type; for a type not listed in the switch no request is sent and the callback is never
	/// called.
	/// </summary>
	public void LoginCheck(LuaFunction callback)
    {		
		luaFunc = callback;
		AppEngine.Instance.SetLoadingBarPercent(Launcher.LauncherText.tip_login, UnityEngine.Random.Range(90, 98), 1.3f, false);
		switch((GameConst.LoginType)GetLoginType())
		{
			case GameConst.LoginType.Guest:
				LoginUDID(callback); break;
			case GameConst.LoginType.GooglePlay:
				Login(callback); break;
			case GameConst.LoginType.linefriends:
			case GameConst.LoginType.Twitter:
				LoginThird(callback); break;
		}
    }

	public string GetPlatformID()
	{
		return platformId;
	}


	/// <summary>
	/// Reads the cached user id stored under the platform id, or under the fixed key ILEADSDK_ID
	/// when no platform id is given.
	/// </summary>
	public string GetUserId(string _platformId)
	{
		if (!string.IsNullOrEmpty(_platformId) && _platformId.Length > 0) {
			return UserDefault.getInstance().getStringForKey(_platformId);
		} else {
			return UserDefault.getInstance().getStringForKey("ILEADSDK_ID");
		}
	}

	/// <summary>
	/// Mirrors GetUserId: an empty _platformId stores under the shared key, so guest and platform
	/// accounts keep separate entries.
	/// </summary>
	public void SaveUserId(string _platformId,string userId)
	{
		if (_platformId.Length > 0) {
			UserDefault.getInstance().setStringForKey(_platformId, userId);
		} else {
			UserDefault.getInstance().setStringForKey("ILEADSDK_ID", userId);
		}

	}

	/// <summary>
	/// Returns Unity's device identifier; the Android subclasses replace it when that value looks
	/// blank.
	/// </summary>
	public virtual string GetUniqueIdentifier()
	{
		var uniqueIdentifier =  UnityEngine.SystemInfo.deviceUniqueIdentifier;

		return uniqueIdentifier;
	}
	
	/// <summary>
	/// Builds the user-center URL from platformId, the device identifier and m_plattype and records
	/// the send time. The client is kept in _httpClient so that LoginResult can destroy it.
	/// </summary>
	public void SendLoginRequest()
    {
		string uniqueIdentifier = GetUniqueIdentifier();
		///有第三方平台的话platformid默认为空 如果是googleplay要在传入platform
		string loginUrl = string.Format("http://{3}/GetGarbedorUserID_DW.php?platformid={0}&adid={1}&plattype={2}",platformId,uniqueIdentifier,m_plattype, AppEngine.GetUserCenterIP());
		UnityEngine.Debug.Log("账号获取url = " + loginUrl);
		m_lastTime = Time.realtimeSinceStartup;
        _httpClient = ClientAsyncHttp.Create(loginUrl, LoginResult,6);
        _httpClient.Request();

    }
    /// <summary>
    /// A non-empty body counts as success: it logs the login event, clears the retry counter, hides
    /// the waiting layer and hands the body to luaFunc. An empty body resends at once, up to 9999
    /// times, and after that only an error is logged.
    /// </summary>
    public void LoginResult(string result,int status)
    {
		UnityEngine.Debug.Log("result = " + result);
		EventRecordManager.GetInstance().SendDlogUrlEvent(21013,m_lastTime,status);
		// Destroyed before branching, because the retry path creates a fresh client.
		UnityEngine.Object.Destroy(_httpClient);
		if (result.Length > 0)
        {
			EventRecordManager.GetInstance().SendDlogUrlEvent(10017,AppEngine.timeStarted,GetLoginType());
			tryLoginCount = 0;
			CsharpCallLuaMgr.instance.CallLuaFun("include(\"WaitingLayer\").stopWait()");
			UnityEngine.Debug.Log("========获取账号成功  " + result);
			luaFunc.call(result);
		}
		else
		{
			tryLoginCount++;
			if (tryLoginCount <= 9999)
			{
				UnityEngine.Debug.Log("========获取账号失败,重新尝试第"+ tryLoginCount +"次");
				SendLoginRequest();
			}
			else
			{
				UnityEngine.Debug.LogError("登录账号获取失败,请检查网络");
			}
			 
		}
    }
    /// <summary>
    /// Same shape as SendLoginRequest, but it sends m_ileadid instead of the device id and routes
    /// the reply to BindResult.
    /// </summary>
    public void SendBindRequest()
    {
		///有第三方平台的话platformid默认为空
		string bindUrl = string.Format("http://{3}/BindGarbedorUserID_DW.php?platformid={0}&ileadid={1}&plattype={2}",platformId,m_ileadid,m_plattype, AppEngine.GetUserCenterIP());
		UnityEngine.Debug.Log("账号绑定url = " + bindUrl);
		m_lastTime = Time.realtimeSinceStartup;
        _httpClient = ClientAsyncHttp.Create(bindUrl, BindResult,6);
        _httpClient.Request();
    }
    /// <summary>
    /// Bind retries at most 5 times: tryLoginCount runs 1 to 5 with a resend each time. The sixth
    /// empty reply resets the counter and hides the waiting layer without calling luaFunc.
    /// </summary>
    public void BindResult(string result,int status)
    {
		UnityEngine.Debug.Log("result = " + result);
		EventRecordManager.GetInstance().SendDlogUrlEvent(21014,m_lastTime,status);
		UnityEngine.Object.Destroy(_httpClient);
		if (result.Length > 0)
        {
			tryLoginCount = 0;
			CsharpCallLuaMgr.instance.CallLuaFun("include(\"WaitingLayer\").stopWait()");
			UnityEngine.Debug.Log("========绑定账号结束,返回结果 " + result);
			luaFunc.call(result);
		}
		else
		{
			tryLoginCount++;
			UnityEngine.Debug.Log("========绑定账号失败,重新尝试第"+ tryLoginCount +"次");
			if (tryLoginCount <= 5)
			{
				SendBindRequest();
			}
			else
			{
				tryLoginCount = 0;
				CsharpCallLuaMgr.instance.CallLuaFun("include(\"WaitingLayer\").stopWait()");
			}
		}
    }
	/// <summary>
	/// If the bundle string does not split into six parts, the field stays empty and every later
	/// call queries GetBundleVersion again.
	/// </summary>
	public string GetChannelID()
	{
		if (ChannelID.Length == 0)
		{
			GetBundleVersion();
		}
		return ChannelID;
	}
	
	public string GetAppID()
	{
		if (AppID.Length == 0)
		{
			GetBundleVersion();
		}
		return AppID;
	}
	public string GetStoreLink()
	{
		if (StoreLink.Length == 0)
		{
			 GetBundleVersion();
		}
		return StoreLink;
	}
	public string GetUpdLink()
	{
		if (UpdLink.Length == 0)
		{
			 GetBundleVersion();
		}
	   return UpdLink;
	}
	public string GetCheckVersion()
	{
		if (checkVersion.Length == 0)
		{
			 GetBundleVersion();
		}
	  return checkVersion;
	}
	public string GetClientVersion()
	{
		if (clientVer.Length == 0)
		{
			 GetBundleVersion();
		}
	   return clientVer;
	}
	///login type=10000 表示guest
	public int GetLoginType()
	{
		return UserDefault.getInstance().getIntegerForKey("LoginType",(int)GameConst.LoginType.Guest);
	}

	public void SetLoginType(int type)
	{
		UserDefault.getInstance().setIntegerForKey("LoginType", type);
	}

	public void SetThirdSDKIDInfo(string des)
	{
		UserDefault.getInstance().setStringForKey("ThirdSDKID", des);
	}

	public string GetThirdSDKIDInfo()
	{
		return UserDefault.getInstance().getStringForKey("ThirdSDKID", string.Empty);
	}

	/// <summary>
	/// The stored value has the form id|account; this returns the part before the first '|', or the
	/// whole value when it contains no '|'.
	/// </summary>
	public string GetThirdSDKID()
	{
		string idAccount = GetThirdSDKIDInfo();
		return idAccount.Split('|')[0];
	}

	/// <summary>
	/// Returns the second '|'-separated part of the stored value.
	/// </summary>
	public string GetThirdSDKAccount()
	{
		string idAccount = GetThirdSDKIDInfo();
		return idAccount.Split('|')[1];
	}
	#endregion
	
	#region 匿名登录
	#region 硬块登录
	
	
	#region  Facebook
	/// <summary>
	/// Initialises the Facebook SDK on first use, then starts a read-permission login. The result
	/// passes through AuthCallback and a Graph API request, and GetFacebookInfo finally calls
	/// luaFc.
	/// </summary>
	public void RequestFacebookID(LuaFunction luaFc)
	{
		luaFunc = luaFc;
		if (!FB.IsInitialized)
		{
		    FB.Init(OnInitComplete, OnHideUnity);
		}
		else
		{
			OnInitComplete();
		}
	}
	
	private void OnInitComplete()
    {
        var perms = new List<string>(){"public_profile", "email"};//追加email
		 FB.LogInWithReadPermissions(perms, AuthCallback);
    }
	
	private void OnHideUnity(bool isGameShown)
    {

    }
	 private void AuthCallback(ILoginResult result)
    {
		// Success needs both an active session and a user_id key in the raw login result;
		// otherwise only the raw result is logged and luaFunc is not called.
		var dict = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
		bool containsKey = dict.ContainsKey("user_id");
		if (FB.IsLoggedIn && containsKey)
		{
       var aToken = AccessToken.CurrentAccessToken;
       // Print current access token's User ID
       UnityEngine.Debug.LogError("fb登录成功========================获得FBID,id = " + aToken.UserId);
		 FB.API("/me?fields=id,name,email",HttpMethod.GET,GetFacebookInfo);
		}
		else 
		{
			UnityEngine.Debug.Log("fb登录认证出现错误 = " + result.RawResult);
		 
		}
	}
	 
	/// <summary>
	/// Passes "id|label" to luaFunc, where label is the email if present, else the name, else two
	/// spaces. For example, id 42 with only the name Sam gives "42|Sam".
	/// </summary>
	public void GetFacebookInfo(IResult result)
	{
		if (result.Error == null)
		{
			string id = result.ResultDictionary["id"].ToString();
			string name = "  ";
			if (result.ResultDictionary.ContainsKey("email"))
			{
				name = result.ResultDictionary["email"].ToString();
			}
			else if(result.ResultDictionary.ContainsKey("name"))
			{
				name = result.ResultDictionary["name"].ToString();
			}
			else
			{
				name = "  ";
			}

			UnityEngine.Debug.Log(" id= " + id + " name= " + name);
			luaFunc.call(id + "|" + name);
		}
		else
		{
			UnityEngine.Debug.Log(result.Error);
		}
	}
	
	public void LogOutFacebook()
	{
		FB.LogOut();
	}
	#endregion
	
	#endregion

	/// <summary>
	/// Sets the bind fields passed from Lua, then sends the bind request.
	/// </summary>
	public void RequestBindID(LuaFunction lfc,int platType,string ileadid,string id)
	{
		luaFunc = lfc;
		m_plattype =  GetPlattype(platType);
		platformId = id;
		m_ileadid = ileadid;
		SendBindRequest();
	}

	/// <summary>
	/// GooglePlay and Twitter map to "0", linefriends maps to "1", and Guest or any other value
	/// maps to an empty string.
	/// </summary>
	private string GetPlattype(int platType)
	{
		switch((GameConst.LoginType)platType)
		{
			case GameConst.LoginType.GooglePlay:
			case GameConst.LoginType.Twitter:
				return "0";
			case GameConst.LoginType.linefriends:
				return "1";
			case GameConst.LoginType.Guest:
			default:
				return string.Empty;
		}
	}

    #endregion

}
