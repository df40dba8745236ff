/*
 * Runs the startup screen: it loads localized tips, builds the launcher UI, starts the resource
 * check through DownloadManager and, as its DownloadDelegate, shows progress, speed and prompts.
 * Start leads through StarGame to CheckResUpdate, which either finishes at once or goes through
 * IPConvertFinished to DownloadStartRes. When downloads end, DownloadFinish enables background
 * add-group downloads and starts the game logic. Most UI fields are set by InitUINode, so methods
 * that use them need it to have run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using DG.Tweening;
using AssemblyCSharp;

public class Launcher : MonoBehaviour, DownloadDelegate
{
	UnityEngine.Object m_UINode;
	
	GameObject TipObj;
	GameObject SpeedObj;
	GameObject ResVerObj;
	GameObject ClientVerObj;
	GameObject LauncherObj;
	GameObject simpleOKWindow;
	GameObject uiroot;

	Tweener m_doFill;
	int m_progress;

	Slider loadingBar;
	GameObject loadingBarHandle;

	public enum LauncherText
	{
		None = -1,
		check_res,
		wlanDownloadTip,
		fourGDownloadTip,
		downloading,
		downloadSpeed,
		skipVideo,
		forceUpdateTip,
		lab_title,
		btn_title_sure,
		tip_res_load,
		tip_login,
		downloadFinish,
	}
	
	int language;
	
	/// <summary>
	/// Maps tip keys to localized text from ConfigFileMgr; a key missing from the XML leaves the
	/// looked-up string null.
	/// </summary>
	Dictionary<string, string> tips;
	
	public Camera _camera;
	private float timer;
	public bool m_isTestFight = false;

	bool isPlaying = true;

	public AppEngine.ResUrlType ResoureUrl;

	void Awake()
	{
		// If the engine is already initialised, Awake returns before loading tips or calling
		// InitEngine, so only the first launch sets the resource URL.
		if (!CSingletonMonoBehaviour<AppEngine>.Instance.m_hasInit)
		{
			CSingletonMonoBehaviour<AppEngine>.Instance.ResoureUrl = ResoureUrl;
		} else {
			return;
		}

		language = (int)CSharpUtils.GetDeviceSysLanguage();
		float startTime = Time.realtimeSinceStartup;
		tips = ConfigFileMgr.Instance.ParseLauncherTipXML();

		Debug.LogError("XML LOADED TIME" + (Time.realtimeSinceStartup - startTime));

		
		CSingletonMonoBehaviour<AppEngine>.Instance.Launcher = this;
		
		CSingletonMonoBehaviour<AppEngine>.Instance.InitEngine();
	}
	
    void Start()
	{
		// In debug mode with no saved ConfigSetting, a config window is shown instead, and its
		// callback StopVideo continues the normal startup.
		if (AppEngine.IsDebugMode())
		{
			AppEngine.initDic();
			if (string.IsNullOrEmpty(UserDefault.getInstance().getStringForKey("ConfigSetting")))
			{
				InitUINode();
				TestConfigWindow UI = new TestConfigWindow();
				UI.ShowPackWindow(GameObject.Find("UIROOTSYSTEM"), StopVideo);
				return;
			} else {
				AppEngine.ReadConfig();
			}
		}
		// Test-fight mode skips StarGame and goes straight to the resource check with the launcher
		// UI hidden.
		if (m_isTestFight)
		{
			if (LauncherObj != null)
			{
				LauncherObj.SetActive(false);
			}
			StartCoroutine("CheckResUpdate");
		}
		else
		{
			StopVideo();
		}
	}
	
	public void PlayVideo()
	{
	}
	void StopVideo()
	{
		isPlaying = false;

		StartCoroutine("StarGame");	
	}

	IEnumerator StarGame()
	{
		// Yielding a plain number resumes the coroutine on the next frame.
		yield return 0.5f;
		InitUINode();
		
		CSingletonMonoBehaviour<AppEngine>.Instance.SetLoadingBarPercent(Launcher.LauncherText.check_res, UnityEngine.Random.Range(35, 65), 1f);
		StartCoroutine("CheckResUpdate");

		SetClientVersion();
	}
	
	void InitUINode()
	{

		if (m_UINode != null)
		{
			return;
		}

		if (!CSingletonMonoBehaviour<AppEngine>.Instance.m_hasInit)
		{
			m_UINode = UnityEngine.Object.Instantiate(Resources.Load("prefabs/login/UINode"));
		}
		
		uiroot = GameObject.Find("UIROOT");
		LauncherObj = UnityEngine.Object.Instantiate(Resources.Load("prefabs/login/Launcher")) as GameObject;
		
		LauncherObj.transform.SetParent(uiroot.transform, false);
		LauncherObj.transform.SetAsFirstSibling();

		TipObj = GameObject.Find("TipText");

		ResVerObj = GameObject.Find("ResVerText");
		ClientVerObj = GameObject.Find("ClientVerText");
		SpeedObj = GameObject.Find("DownloadSpeedText");
		loadingBar = GameObject.Find("slider").GetComponent<Slider>();
		loadingBarHandle = GameObject.Find("Handle");
		
		SetResVersion(false);
		SpeedObj.SetActive(false);
		loadingBar.gameObject.SetActive(false);


		// The check tip is shown only on a first, non-test launch.
		if (CSingletonMonoBehaviour<AppEngine>.Instance.m_hasInit || m_isTestFight)
		{
			TipObj.SetActive(false);
		}
		else
		{
			SetTip(LauncherText.check_res);
		}

	}
	

	
	IEnumerator CheckResUpdate()
	{
		//等待Unity先初始化好所有的GameObject
		yield return new WaitForEndOfFrame();
		//再等待一帧，确保Awake方法正确执行
		yield return new WaitForEndOfFrame();

		// Resource-editor runs or an already initialised engine skip downloading and go straight
		// to this launcher's DownloadFinish.
		if(CSingletonMonoBehaviour<AppEngine>.Instance.IsResEidtor() || CSingletonMonoBehaviour<AppEngine>.Instance.m_hasInit)
		{
			DownloadFinish();
		}
		else
		{
			timer = Time.realtimeSinceStartup;
			// Only the Online_NA login server converts the IP before downloading; every other
			// server goes on at once.
			if(AppEngine.GetLoginSever() != (int)GameConst.LoginSever.Online_NA)
			{
				IPConvertFinished();
			}
			else
			{
				CSingletonMonoBehaviour<AppEngine>.Instance.IPConvert(IPConvertFinished);
			}
		}
	}

	void IPConvertFinished()
	{
		EventRecordManager.GetInstance().SendDlogUrlEvent(10012,timer);
		timer = 0;
		// The delegate is set before the check starts so progress reaches this launcher; null
		// finish means completion arrives only through DownloadFinish.
		CSingletonMonoBehaviour<DownloadManager>.Instance.downloadDelegate = this;
		CSingletonMonoBehaviour<DownloadManager>.Instance.DownloadStartRes(null, AlertForceUpdateTipView);
	}

	void SetLocaizeString(ref Text text, ref string content)
	{
		if (language == (int)Language.Arabic)
		{
			CSharpUtils.SetArabicUIText(text, content, Language.Arabic);
		}
		else
		{
			text.text = content;
		}
	}
	public void DownloadSize(int byteSize)
	{
		Debug.Log("热更新资源大小为 = " + byteSize);
		PopTipView(PopType.HotUpdate, byteSize);
	}

	public void DownloadProgress(int progress)
	{
		string content = string.Empty;
		// The tip is a format string whose {0} gets the whole percent, such as 42; interval -1
		// sets the bar directly without a tween.
		tips.TryGetValue(LauncherText.downloading.ToString(), out content);
		CorrectText(TipObj.GetComponent<Text>(), string.Format(content, progress));

		SetLoadingBarPercent(progress, -1f);
	}

	public void DownloadSpeed(int speed)
	{
		string content = string.Empty;
		tips.TryGetValue("downloadSpeed", out content);
		if (SpeedObj != null)
		{
			CorrectText(SpeedObj.GetComponent<Text>(), string.Format(content, CSharpUtils.NetByteSize(speed)));
		}
	}

	public void DownloadFinish()
	{
		if (!m_isTestFight)
		{
			TipObj.SetActive(false);
			SpeedObj.SetActive(false);
			SetResVersion(true);
		}

		if (!CSingletonMonoBehaviour<AppEngine>.Instance.m_hasInit)
		{
			
			if (!m_isTestFight)
			{
				CSingletonMonoBehaviour<AppEngine>.Instance.SetLoadingBarPercent(Launcher.LauncherText.tip_res_load, UnityEngine.Random.Range(60, 70), -1f);
			}
			CSingletonMonoBehaviour<AppEngine>.Instance.m_isTestFight = m_isTestFight;
			// Background add-group downloading is enabled only here, once the startup download has
			// finished.
			CSingletonMonoBehaviour<DownloadManager>.Instance.SetCanDownloadAdd(true);
			CSingletonMonoBehaviour<AppEngine>.Instance.StartGameLogic();
			
		}
		
	}

	public enum PopType
	{
		HotUpdate,
		ForceUpdate
	}
	
	public void AlertForceUpdateTipView()
	{
		PopTipView(PopType.ForceUpdate);
	}

	private void PopTipView(PopType type, int byteSize = 0)
	{
		simpleOKWindow = UnityEngine.Object.Instantiate(Resources.Load("prefabs/login/SimpleInfoOkWindow")) as GameObject;
		
		simpleOKWindow.transform.SetParent(uiroot.transform, false);
		
		// Children are matched by name, so a prefab child with another name keeps its default
		// content.
		Transform[] ts = simpleOKWindow.GetComponentsInChildren<Transform>();
		foreach (Transform tf in ts)
		{
			string name = tf.gameObject.name;
			if (name == "btn_ok")
			{
				Button btn = tf.GetComponent<Button>();
				btn.onClick.AddListener(() =>{
					SpeedObj.SetActive(true);
					// Force update opens the store link; the hot-update prompt starts the queued
					// download instead.
					if(type == PopType.ForceUpdate)
					{
						CSharpUtils.openURL(SDKInterface.Instance.GetStoreLink());
					}
					else
					{
						CSingletonMonoBehaviour<DownloadManager>.Instance.Download();
					}
					
				});
			}
			if (name == "lab_desc")
			{
				Text lab_desc = tf.GetComponent<Text>();
				string content = string.Empty;
				// Force update uses forceUpdateTip; otherwise the wording depends on current
				// reachability. byteSize fills {0} and is 0 for force update.
				if (type == PopType.ForceUpdate)
				{
					tips.TryGetValue("forceUpdateTip", out content);
				}
				else if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
				{
					tips.TryGetValue("fourGDownloadTip", out content);
				}
				else
				{
					tips.TryGetValue("wlanDownloadTip", out content);
				}

				string desc = string.Format(content, CSharpUtils.NetByteSize(byteSize));
				SetLocaizeString(ref lab_desc, ref desc);
			}
			if (name == "lab_ok")
			{
				string content = string.Empty;
				tips.TryGetValue("btn_title_sure", out content);
				Text lab_ok = tf.GetComponent<Text>();
				SetLocaizeString(ref lab_ok, ref content);
			}
			if (name == "lab_title")
			{
				string content = string.Empty;
				tips.TryGetValue("lab_title", out content);
				Text lab_title = tf.GetComponent<Text>();
				SetLocaizeString(ref lab_title, ref content);
			}
		}
	}

	void SetClientVersion()
	{
		ClientVerObj.GetComponent<Text>().text = string.Format("Client:{0}", SDKInterface.Instance.GetClientVersion());
	}

	void SetResVersion(bool remote)
	{
		ResVerObj.GetComponent<Text>().text = string.Format("Res:{0}", CSingletonMonoBehaviour<DownloadManager>.Instance.GetResVerNumber(remote));
	}


	public void SetTip(LauncherText txt)
	{
		if (txt == LauncherText.None)
		{
			return;
		}
		if (TipObj == null)
		{
			return;
		}
		TipObj.SetActive(true);
		Debug.Log("txt = " + txt);
		string content = string.Empty;
		tips.TryGetValue(txt.ToString(), out content);
		CorrectText(TipObj.GetComponent<Text>(), content);
	}

	public void OnDestroy()
	{
		
		GameObject.Destroy(LauncherObj);
		// With the delegate cleared, DownloadManager skips its progress and finish calls instead
		// of reaching this destroyed launcher.
		CSingletonMonoBehaviour<DownloadManager>.Instance.downloadDelegate = null;
		CSingletonMonoBehaviour<AppEngine>.Instance.Launcher = null;
	}

	public void CorrectText(Text textComponent, string content)
	{
		if (language == (int)Language.Arabic)
		{
			textComponent.text = content;
			CSharpUtils.SetArabicUIText(textComponent, content);
		}
		else
		{
			textComponent.text = content;
		}

	}

	public void SetLoadingBarPercent(int percent, float interval, bool restart = false, System.Action act = null, bool finishHide = false)
	{
		// In the IM_SDK flow the bar is hidden and act is not called here; DownloadManager runs
		// its own action directly in that flow.
		if (AppEngine.GetLoginFlow() == AppEngine.GameFlow.IM_SDK)
		{
			if (loadingBar != null) loadingBar.gameObject.SetActive(false);
			return;
		}
		// Without a bar, act still runs at once, so callers waiting on it keep going.
		if (loadingBar == null)
		{
			if (act != null)
			{
				act();
			}
			return;
		}
		loadingBar.gameObject.SetActive(true);
		if (restart)
		{
			loadingBar.value = 0;
		}
		
		Debug.Log("percent = " + percent);
		// Any running fill tween is killed first, so two tweens never drive the bar at once.
		if (m_doFill != null)
		{
			loadingBar.DOKill(false);
			m_doFill = null;
		}
		if (interval == -1)
		{
			// The handle is shown only from 8 percent upward.
			loadingBarHandle.SetActive(percent >= 8);
			loadingBar.value = percent;
		}
		else
		{
			// The bar tweens to percent over interval seconds after a 0.2 s delay, then runs act.
			// Reaching 100 with finishHide hides the tip and bar; any other end records the
			// percent in m_progress.
			m_doFill = loadingBar.DOValue(1.0f * percent, interval).SetDelay(0.2f).OnComplete(() =>
			                                                       {
				if (act != null)
				{
					act();
				}
				
				if(percent == 100 && finishHide == true)
				{
					TipObj.SetActive(false);
					loadingBar.gameObject.SetActive(false);
				}
				else
				{
					m_progress = percent;
				}
			}
			);
		}

		
	}
	
	public void BuglyInit()
	{
		BuglyAgent.ConfigDebugMode(false);
		BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
		BuglyAgent.EnableExceptionHandler();
	}
}
