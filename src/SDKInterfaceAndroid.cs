/*
 * Android implementation that forwards most SDK operations to methods on the current Unity
 * activity through JNI. The constructor caches the activity object, and every Java call in this
 * class goes through SDKCall, which logs any exception and turns it into default(T) or a no-op.
 * Login reuses a cached user id when one exists and otherwise falls back to the shared HTTP login.
 * Push tokens arrive through RemoteNotificationTokenCallback and go to Adjust and to the
 * registered Lua callback.
 */
using UnityEngine;
using SLua;

using System;
using System.Text.RegularExpressions;

using com.adjust.sdk;

[SLua.CustomLuaClassAttribute()]
public class SDKInterfaceAndroid : SDKInterface {

	protected AndroidJavaObject javaobj;

	public SDKInterfaceAndroid(){
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{     
			javaobj = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		}

	}
	
	 /// <summary>
	 /// Returns default(T) when the Java call throws, so a failed isSupport query reads as false
	 /// and a failed string query as null.
	 /// </summary>
	 public T SDKCall<T>(string method,params object[] param) 
	{
		try{
		return  javaobj.Call<T>(method,param);
		}
		catch(Exception e)
		{
			Debug.LogError(e);
		}
		return default(T);
	}

	public void SDKCall(string method,params object[] param)
	{
		try{
			javaobj.Call(method,param);
		}
		catch(Exception e)
		{
			Debug.LogError(e);
		}
	}
	
	
	//多平台支持模块
	 public override void Init(LuaFunction allInfos,LuaFunction verify)
	{
		allIAPInfoLuaFunc = allInfos;
		verifyLuaFunc = verify;
	}

	 public override void Login(LuaFunction callback)
	{
		luaFunc = callback;

		// While platformId is empty, this reads the shared ILEADSDK_ID entry.
		string userId = GetUserId(this.platformId);
		if (userId.Length > 0){
			luaFunc.call(userId);
		} else {
			SendLoginRequest();
		}

	}
	
	
	public override string GetUniqueIdentifier()
	{
		var uniqueIdentifier =  UnityEngine.SystemInfo.deviceUniqueIdentifier;
		// A device id containing eight consecutive zeros is treated as unusable and replaced by a
		// guest id from the Java side.
		if (uniqueIdentifier.Contains("00000000"))
		{
			uniqueIdentifier = SDKCall<string>("registGuestID");
		}

		return uniqueIdentifier;
	}

	public override void RequstGoogleLogin(LuaFunction callback)
	{

	}

	 public override void LoginCustom(string customData)
	{
		SDKCall("loginCustom",customData);
	}
	
	 public override void SwitchLogin()
	{
		SDKCall("switchLogin");
	}
	
	 /// <summary>
	 /// Logout, account center and exit each ask the Java side first whether they are supported,
	 /// and return false without calling when they are not.
	 /// </summary>
	 public override bool Logout()
	{
		if(IsSupportLogout()==false)
		{
			return false;
		}
		SDKCall("logout");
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
		return SDKCall<bool>("isSupportExit");
	}

	 public override bool IsSupportAccountCenter()
	{
		return SDKCall<bool>("isSupportAccountCenter");
	}

	 public override bool IsSupportLogout()
	{
		return SDKCall<bool>("isSupportLogout");
	}
	
	 public override void Pay(string jsonData)
	{
	}

	 public override  void Pay(string productId,int shopId,int playId ,string verifyHttp)//support multi pay
	{
		UnityEngine.Debug.Log ("SDKInterfaceAndroid pay");
		// The Java purchase method takes productId, verifyHttp, shopId, playId, which differs from
		// the C# parameter order.
		SDKCall("purchase",productId,verifyHttp,shopId,playId);
	}
	
	 public override  void GetAllProductsInfoBack(string info)//ios and android
	{
	}
	
	 public override  void PayProductCallback(string info)//ios and android
	{
		
	}


    //推送模块 google推送
    public override void RegisterForNotifications(LuaFunction  luaFunc)
    {
        pushTokenLuaFunc = luaFunc;
    }
	
	 public override void NotificationMessage(string message, int second,bool isRepeatDay)
	{
        Debug.Log("NotificationMessage + " + message + " second= " + second + " isRepeatDay " + isRepeatDay);
        SDKCall("addPush", message, second, isRepeatDay);
	}

	 public override void CleanNotification()
	{
		UnityEngine.Debug.Log("SDKInterfaceAndroid CleanNotification");
		SDKCall("removePush");
	}

	 /// <summary>
	 /// Stores the token for GetNotifyPushToken, passes it to Adjust, and forwards it to Lua only
	 /// if RegisterForNotifications has set a callback.
	 /// </summary>
	 public override void RemoteNotificationTokenCallback(string _token)
	{
        token = _token;
        UnityEngine.Debug.Log("_token = " + _token);
        Adjust.setDeviceToken(token); 
        if (pushTokenLuaFunc != null)
        {
            pushTokenLuaFunc.call(token);
        }
		
	}

	 public override string GetNotifyPushToken()
	{
        return token;
	}
	/// <summary>
	/// Expects six fields separated by ==, in the order app id, channel, store link, update link,
	/// client version and check-version URL. Any other count leaves the cached fields unchanged,
	/// but the raw string is still returned.
	/// </summary>
	public override string GetBundleVersion()
	{
		string bundleVersion = SDKCall<string>("getBundleVersion");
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
}
