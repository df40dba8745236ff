/*
 * Google Play Games variant of the Android implementation, and the type that the base class's
 * Instance property creates. Login authenticates with Play Games when not already signed in,
 * records the login type and platform id from the result, and then sends the shared HTTP account
 * request. CheckGPGS sends a guest request when no authentication callback has arrived, and sets a
 * flag that makes any late callback return early. RequstGoogleLogin is a separate Lua-facing path
 * that activates Play Games once and reports success and the account to its own callback.
 */
using UnityEngine;
using SLua;
using System.Runtime.InteropServices;

using System;
using System.Text.RegularExpressions;
using GooglePlayGames;


[SLua.CustomLuaClassAttribute()]
public class SDKInterfaceGoogle : SDKInterfaceAndroid {

	#region Google
	private string requestID;
    /// <summary>
    /// Set once an authentication callback has run or Play Games has been activated; once it is
    /// true, CheckGPGS does nothing.
    /// </summary>
    private bool m_isAuthCalled = false;
    /// <summary>
    /// Set by CheckGPGS after it has sent a guest request, so a late authentication callback does
    /// not send a second one; Login clears it.
    /// </summary>
    private bool m_isTempIDCall = false;
	
	//google 登录

	public SDKInterfaceGoogle(){
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{   
			javaobj = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		}

	}
	
	//多平台支持模块
	 public override void Login(LuaFunction callback)
	{
		luaFunc = callback;
		m_isTempIDCall = false;
		CsharpCallLuaMgr.instance.CallLuaFun("include(\"WaitingLayer\").startWait(99)");
        try
        {
            if (!PlayGamesPlatform.Instance.IsAuthenticated())
            {
                Social.localUser.Authenticate((bool success) =>
                {
                    if (m_isTempIDCall)//请求临时账号
                    {
                        return;
                    }
                    m_isAuthCalled = true;

                    if (success)
                    {
                        SetLoginType((int)GameConst.LoginType.GooglePlay);
                        Debug.Log("登录成功 " + Social.localUser.id);
                        platformId = Social.localUser.id;
                        // Underscores are removed from the platform id before it is sent;
                        // RequstGoogleLogin does the same.
                        platformId = platformId.Replace("_", string.Empty);
                        m_plattype = "0";
                        Debug.Log("登录成功platformId =  " + platformId);
                    }
                    else
                    {
                        Debug.Log("登录失败,没有获得平台ID ");
                        SetLoginType((int)GameConst.LoginType.Guest);
                        platformId = string.Empty;
                        m_plattype = string.Empty;
                    }

                    SendLoginRequest();
                    
                });
            }
            else
            {
                // Already authenticated: platformId and m_plattype keep their current values and
                // the request goes out at once.
                Debug.LogError("Google登录流程错误");

                SendLoginRequest();
            }
        }
        catch (System.Exception e)
        {
            // An exception from the authentication call still ends in an account request, so login
            // does not stop on a Play Games error.
            Debug.LogError("登录认证报错 = " + e);
            SendLoginRequest();
        }
	}
	
	public override string GetUniqueIdentifier()
	{
		var uniqueIdentifier =  UnityEngine.SystemInfo.deviceUniqueIdentifier;
		if (uniqueIdentifier.Contains("00000000"))
		{
			uniqueIdentifier = SDKCall<string>("registGuestID");
		}

		return uniqueIdentifier;
	}

	/// <summary>
	/// If no authentication callback has arrived yet, it marks the temp-id path and sends the login
	/// request with the current platform fields. It then records an analytics event and shows a
	/// toast through the Java side.
	/// </summary>
	public void CheckGPGS()
	{
        if (m_isAuthCalled)
        {
            return;
        }
        Debug.LogError("网络问题或者没有安装google游戏");
		
        m_isTempIDCall = true;
        SendLoginRequest();
        AppsflyerMgr.TrackEvent("NetErrorOrDontHaveGooglePlayGameOnDevice", string.Empty);
		SDKCall ("showToast", "وربط الحساب google play game  حاليا في حالة زائر، يرجى تحميل");
	}

	 /// <summary>
	 /// Activates Play Games with the email-requesting config on the first call only. If a user is
	 /// already authenticated, it signs out and retries after 0.5 s. The callback receives (true,
	 /// "id|userName") or (false, "").
	 /// </summary>
	 public override void RequstGoogleLogin(LuaFunction callback)
	{
		try {
			if (!m_isAuthCalled)
			{			
				PlayGamesPlatform.InitializeInstance(config);
				PlayGamesPlatform.DebugLogEnabled = true;
				PlayGamesPlatform.Activate();
				m_isAuthCalled = true;	
			}
			Action action = delegate{
				Debug.Log ("尝试认证GOOGLE登录");
				Social.localUser.Authenticate ((bool success) => {
					if (success) {
						platformId = Social.localUser.id;
						platformId = platformId.Replace ("_", string.Empty);
						Debug.Log ("Google登录成功platformId =  " + platformId + " Social.localUser.userName = " + Social.localUser.userName);
						string accountData = platformId + "|" + Social.localUser.userName;
						callback.call (true,accountData);
					} else {
						Debug.Log ("Google登录失败,没有获得平台ID ");
						callback.call(false,string.Empty);
					}
				});
			};
			if (!PlayGamesPlatform.Instance.IsAuthenticated()){
				action();
			}else{
				PlayGamesPlatform.Instance.SignOut();
				Debug.Log("已经认证,注销登录的GOOGLE账号,延迟后再去尝试登陆一次");
				StartCoroutine(MyTimeTool.GetInstance().DelayToExecute(action, 0.5f));

			}
		} catch (System.Exception e) {
			callback.call(false,string.Empty);
			Debug.LogError("登录认证报错 = "+e);
		}
	}
	
	 public override void LoginCustom(string customData)
	{
	}
	
	 public override void SwitchLogin()
	{
	}
	
    /// <summary>
    /// Static config passed to PlayGamesPlatform.InitializeInstance; it asks for the player's
    /// email.
    /// </summary>
    static GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new
    GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
			.RequestEmail().Build();
	 public override bool Logout()
	{
		// Signs out of Play Games and always returns true.
		PlayGamesPlatform.Instance.SignOut();
		return true;
	}
	
	 public override bool ShowAccountCenter()
	{
		if(IsSupportAccountCenter()==false)
		{
			return false;
		}
		SDKCall("showAccountCenter");
		return true;
	}
	

	 public override bool SDKExit()
	{
		if(IsSupportExit()==false)
		{
			return false;
		}
		SDKCall("exit");
		return true;
	}
	
	 public override bool IsSupportExit()
	{
		return false;
	}

	 public override bool IsSupportAccountCenter()
	{
		// The account center counts as available only while a Play Games user is authenticated.
		return Social.localUser.authenticated;
	}

	 public override bool IsSupportLogout()
	{
		return false;
	}
	
	 public override void Pay(string jsonData)
	{
	}
		 public override  void Pay(string productId,int shopId,int playId ,string verifyHttp)//support multi pay
	{
		Debug.Log ("productId = " + productId + "shopId = " + shopId + "playId = " + playId + "verifyHttp = " + verifyHttp);
		// Keeps verifyHttp in payVerifyHttp, then calls Java directly instead of through SDKCall
		// and adds the device identifier as a fifth argument.
		payVerifyHttp = verifyHttp;

		//变更iap 需要传shopid playid
		javaobj.Call("purchase",productId,verifyHttp,shopId,playId,this.GetUniqueIdentifier());
	}
	
	 public override  void GetAllProductsInfoBack(string info)//ios and android
	{
		// Forwards the product list from the Java side to the Lua callback set by Init, if there
		// is one.
		Debug.Log ("GetAllProductsInfoBack = " + info);
		if (allIAPInfoLuaFunc != null)
		{
			allIAPInfoLuaFunc.call(info);
		}
	}
	
	 public override  void PayProductCallback(string info)//ios and android
	{
		
	}
	//推送模块
	 public override void RegisterForNotifications(LuaFunction luaFunc)
	{
		// Stores the Lua callback that RemoteNotificationTokenCallback will later call with the
		// token, then asks Java to register with GCM.
		Debug.Log("RegisterForNotifications GCM");
		
		pushTokenLuaFunc = luaFunc;
		
		String senderId = "YOUR_GCM_SENDER_ID";
		javaobj.Call("registGCM", senderId );
	}
	
	//版本更新模块
	 public override string GetBundleVersion()
	{
		// Same six-field parse as the base Android class, but it calls Java directly instead of
		// through SDKCall.
		string bundleVersion = javaobj.Call<string>("getBundleVersion");
		string[] checkres = Regex.Split(bundleVersion, "==",RegexOptions.IgnoreCase);
		if(checkres.Length == 6)
		{
			AppID = checkres[0];
			ChannelID = checkres[1]; 
			StoreLink = checkres[2];
			UpdLink = checkres[3];
			clientVer = checkres[4];
			checkVersion = checkres[5]; 
		}
		return bundleVersion;
	}
	#endregion

	#region GameCenterInterface

	#region 用户登录

	#endregion


	#endregion


}
