/*
 * Fallback implementation with no native SDK: every support query returns false, push and payment
 * methods do nothing or only log, and login goes straight to the shared HTTP account request
 * behind a waiting layer.
 */
using UnityEngine;
using SLua;
using System.Text.RegularExpressions;
[SLua.CustomLuaClassAttribute()]
public class SDKInterfaceDefault :SDKInterface {

	public SDKInterfaceDefault(){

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
		// Unlike the Android class, this does not consult a cached user id; it always asks the
		// user center.
		CsharpCallLuaMgr.instance.CallLuaFun("include(\"WaitingLayer\").startWait(99)");
		SendLoginRequest();
	}

	 public override void LoginCustom(string customData)
	{
	}

	 public override void RequstGoogleLogin(LuaFunction callback)
	{
		
	}
	
	 public override void SwitchLogin()
	{
	}
	
	 /// <summary>
	 /// Logout, account center and exit all return false here, because the matching IsSupport
	 /// methods are fixed to false.
	 /// </summary>
	 public override bool Logout()
	{
		if(IsSupportLogout()==false)
		{return false;}
		return true;
	}
	
	 public override bool ShowAccountCenter()
	{
		if(IsSupportAccountCenter()==false)
		{
			return false;
		}
		return true;
	}
	

	 public override bool SDKExit()
	{
		if(IsSupportExit()==false)
		{
			return false;
		}
		
		return true;
	}
	
	 public override bool IsSupportExit()
	{
		return false;
	}

	 public override bool IsSupportAccountCenter()
	{
		return false;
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
		// Only logs the concatenated arguments; no purchase is started.
		Debug.Log (productId + shopId + playId + verifyHttp);
	}
	
	 public override  void GetAllProductsInfoBack(string info)//ios and android
	{
	}
	
	 public override  void PayProductCallback(string info)//ios and android
	{
		
	}
	
    public override void RegisterForNotifications(LuaFunction luaFunc)
    {

    }
    
    public override void NotificationMessage(string message, int second,bool isRepeatDay)
	{
		
	}

	 public override void CleanNotification()
	{

	}

	 public override void RemoteNotificationTokenCallback(string _token)
	{

	}

	 public override string GetNotifyPushToken()
	{
		return string.Empty;
	}
	
	//版本更新模块
	 public override string GetBundleVersion()
	{
		// A built-in string is split the same way as the on-device value, so the base-class fields
		// that the lazy getters read are filled without any platform query.
		string bundleVersion = "902==happy_developer_ios==https://itunes.apple.com/us/app/hrb-almstqbl/id858535891?l=zh&ls==http://pre.update.example/TiTanGenesis_pre==1.1.2.0==http://version.example/lowphp/checkVersion.php?plat=ios";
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
