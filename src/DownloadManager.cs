/*
 * Runs resource hot-update downloads through the native resource manager in three modes: startup,
 * background download of the add group, and an on-demand check of named add-group resources.
 * DownloadStartRes starts a version check; its callback OnCheckFinish queues what the default and
 * start groups need. Download starts each queued item and asks the manager to call DownloadFinish
 * when all tasks are done. Timed-out items are downloaded again before the finish saves group
 * info, notifies the delegate and runs the current mode's callback. Update pumps the native
 * manager every frame, reports progress about once a second and retries the add group every 180
 * seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SLua;

[CustomLuaClass]
public class DownloadManager : CSingletonMonoBehaviour<DownloadManager>
{
	/// <summary>
	/// Resources queued by the latest round; GetDownloadedSize and the progress and speed figures
	/// are all computed over this list.
	/// </summary>
	private List<ResInfo> m_downList;
	private System.Action m_startFinish;

    private System.Action m_checkAddFinish;
	
	/// <summary>
	/// Called at most once, when the version check fails with FORCE_UPDATE as the error source, and
	/// cleared after the call.
	/// </summary>
	private System.Action m_forceUpdate;
	/// <summary>
	/// Filled by the per-item callback in Download with items that failed with TimeOut;
	/// DownloadFinish moves them into a new round.
	/// </summary>
	private List<ResInfo> m_downRedoList = new List<ResInfo>();
	public List<ResInfo> DownList
	{
		get
		{
			return m_downList;
		}
	}

	public List<string> DownGroups
	{
		get;
		set;
	}

	public DownloadDelegate downloadDelegate
	{
		get;
		set;
	}
	DownloadType m_downloadType;
	/// <summary>
	/// Total size of the items in the current round, summed in Download; it is the denominator of
	/// GetDownloadPercent.
	/// </summary>
	int m_sumDownloadSize;
	
	float m_startTime;
	bool m_isDownloading;
	
	void Update()
	{
		try
		{
			// The native manager is pumped inside a try, so an exception there is logged and the
			// rest of Update still runs.
			ResmgrNative.Instance.Update();
		}
		catch (Exception exc)
		{
			GlobalValue.DebugError(exc.ToString());
		}

		if (m_isDownloading)
		{
			m_debugTime += Time.deltaTime;
			// Progress and speed are reported about once a second; m_debugTime is reset only after
			// GetDownloadSpeed has used it as the elapsed time.
			if (m_debugTime > 1f)
			{
				GlobalValue.DebugLog("DownloadPercent: " + GetDownloadPercent());
				if (downloadDelegate != null)
				{
					downloadDelegate.DownloadProgress((int)GetDownloadPercent());
					downloadDelegate.DownloadSpeed(GetDownloadSpeed());
				}
				m_debugTime = 0;
			}
		}

        // Background add-group download runs only outside the resource editor, while nothing else
        // downloads, before the add group has finished and after SetCanDownloadAdd(true). Without
        // a LAN connection, DownloadAddRes does nothing, so the next try comes 180 s later.
        if (!CSingletonMonoBehaviour<AppEngine>.Instance.IsResEidtor() && !m_isDownloading)
        {
            if (!m_downloadAddFinish && m_canDownloadAdd)
            {
				m_tryDownloadAddTime += Time.deltaTime;
				if (m_tryDownloadAddTime > E_TRY_DOWNLOAD_ADD_TIME)
				{
					m_tryDownloadAddTime = 0.0f;
					DownloadAddRes();
				}
            }
        }

	}

	public void DownloadStartRes(System.Action finish, System.Action forceUpdate)
	{
		m_startFinish = finish;
		m_forceUpdate = forceUpdate;
		// The add group is part of the version check here, although OnCheckFinish downloads only
		// the default and start groups.
		m_downloadType = DownloadType.Start;
		List<string> groups = new List<string>();
		groups.Add(GetDefaultGroupName());
		groups.Add(GetStartGroupName());
		groups.Add(GetAddGroupName());
		DownGroups = groups;
		ResmgrNative.Instance.BeginInit(CSingletonMonoBehaviour<AppEngine>.Instance.GetResUrl(), OnCheckFinish, groups, 1, true);
	}

	public void DownloadAddRes()
	{
		// Runs only on a local-area connection; on any other reachability the call does nothing
		// and m_downloadType stays as it was.
		if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
		{
			m_downloadType = DownloadType.Add;
			// Pending native tasks are stopped and task states cleared before the new list is
			// built.
			StopTaskNotBegin();
			List<string> groups = new List<string>();
			groups.Add(GetAddGroupName());

			m_downList = ResmgrNative.Instance.GetNeedDownloadRes(groups);

			// An empty list still goes through DownloadFinish, which marks the add group finished
			// and so ends the retries in Update.
			if (m_downList.Count > 0)
			{
				Download();
			}
			else
			{
				DownloadFinish();
			}
		}
    }

    public void CheckAddRes(List<string> checkList, System.Action finish)
    {
        // An empty request, or running in the resource editor, calls finish at once without
        // touching any download state.
        if (checkList.Count == 0 || CSingletonMonoBehaviour<AppEngine>.Instance.IsResEidtor())
        {
            finish();
            return;
        }

        m_checkAddFinish = finish;


        m_downloadType = DownloadType.CheckAdd;
        StopTaskNotBegin();
        List<string> groups = new List<string>();
        groups.Add(GetAddGroupName());

        m_downList.Clear();

        // Only add-group resources that still need downloading and whose name is in checkList are
        // queued; requested names that are not pending are skipped.
        List<ResInfo> all = ResmgrNative.Instance.GetNeedDownloadRes(groups);

        foreach (ResInfo ri in all)
        {
            if (checkList.Contains(ri.name))
            {
                m_downList.Add(ri);
            }
        }

        if (m_downList.Count > 0)
        {
            Download();
        }
        else
        {
            DownloadFinish();
        }
    }

    bool m_canDownloadAdd;
	bool m_downloadAddFinish;
	/// <summary>
	/// Turning it off during an add-group download stops that download's pending tasks; a startup
	/// or CheckAdd download keeps running.
	/// </summary>
	public void SetCanDownloadAdd(bool val)
	{
		m_canDownloadAdd = val;
		if (!m_canDownloadAdd)
		{
			if (m_isDownloading && m_downloadType == DownloadType.Add)
			{
				StopTaskNotBegin();
			}
		}
	}


    void StopTaskNotBegin()
    {
        ResmgrNative.Instance.Stop();
        ResmgrNative.Instance.taskState.Clear();
    }

	float DownStartTime;
	float DownFinishTime;

	/// <summary>
	/// When timed-out items were recorded, the whole finish, including saving groups and notifying,
	/// is skipped and those items are downloaded again.
	/// </summary>
	void DownloadFinish()
	{
		if (m_downRedoList.Count > 0)
		{
			GlobalValue.DebugError("need re download list count:" + m_downRedoList.Count);
			foreach (ResInfo ri in m_downRedoList)
			{
			}

			m_downList = new List<ResInfo>(m_downRedoList);
			m_downRedoList.Clear();
			Download();
			return;
		}

		DownFinishTime = Time.time;
		if (AppEngine.IsDebugMode())
			Debug.Log("DownloadFinish:========================> " + m_downloadType + "use time:" + (DownFinishTime - DownStartTime));

		if (m_isDownloading)
		{
			GlobalValue.DebugWarning("DownloadTime: " + (Time.realtimeSinceStartup - m_startTime));
		}
		m_isDownloading = false;

		// Group info is saved before the delegate is told, so the saved state already includes
		// this round.
		ResmgrNative.Instance.verLocal.SaveGroups();
		
		try
		{
			if (downloadDelegate != null)
			{
				// The delegate's finish is wrapped so it can run at once in the IM_SDK login flow,
				// or be handed to the loading-bar call for 100 percent over 0.6 s.
				Action act = () =>{
					downloadDelegate.DownloadFinish();
				};
				// AppEngine.timeStarted, set in OnCheckFinish, is sent with event 10015 and then
				// reset to 0.
				EventRecordManager.GetInstance().SendDlogUrlEvent(10015, AppEngine.timeStarted);
				AppEngine.timeStarted = 0;
				if (AppEngine.GetLoginFlow() == AppEngine.GameFlow.IM_SDK)
				{
					act();
				}
				else
				{
					CSingletonMonoBehaviour<AppEngine>.Instance.SetLoadingBarPercent(Launcher.LauncherText.downloadFinish, 100, 0.6f, false, act);
				}
			}
		}
		catch (Exception e)
		{
			GlobalValue.DebugError("=============e" + e);
		}
		// The mode callback still runs if the delegate step threw, because that exception is
		// caught and only logged.
		switch (m_downloadType)
		{
			case DownloadType.Start:
				StartDownloadFinish();
				break;
			case DownloadType.Add:
				AddDownloadFinish();
				break;
            case DownloadType.CheckAdd:
                CheckAddDownloadFinish();
                break;
		}
		
	}

	void StartDownloadFinish()
	{
		// Launcher passes null for finish, so on that path the end of the startup download is
		// reported only through the delegate.
		if (m_startFinish != null)
		{
			m_startFinish();
			m_startFinish = null;
		}
	}
	
	void AddDownloadFinish()
	{
		// Once this is set, Update stops scheduling background add-group downloads.
		m_downloadAddFinish = true;
	}

    void CheckAddDownloadFinish()
    {
        if (m_checkAddFinish != null)
        {
            m_checkAddFinish();
            m_checkAddFinish = null;
        }
    }

    public void SaveResGroupInfo()
	{
		if (ResmgrNative.Instance.verLocal != null)
		{
			ResmgrNative.Instance.verLocal.SaveGroups();
		}
	}
    public static string GetStartGroupName()
    {
        return CSharpUtils.GetStartGroupName();
    }
    public static string GetAddGroupName()
    {
        return CSharpUtils.GetAddGroupName();
    }
    public static string GetDefaultGroupName()
    {
        return CSharpUtils.GetDefaultGroupName();
    }

    public ResInfo GetResInfo(string name)
    {
        // Groups are searched in the order default, start, add, and the first match wins; if none
        // has the name, the miss is logged and null is returned.
        ResInfo ret = ResmgrNative.Instance.GetResInfo(GetDefaultGroupName(), name);
        if (ret == null)
        {
            ret = ResmgrNative.Instance.GetResInfo(GetStartGroupName(), name);
        }
        if (ret == null)
        {
            ret = ResmgrNative.Instance.GetResInfo(GetAddGroupName(), name);
        }
        if (ret == null)
        {
            GlobalValue.DebugError("ResInfo has not find: " + name);
        }
        return ret;
    }
	
	
    private void OnCheckFinish(System.Exception err)
	{
		if (err == null)
		{
			GlobalValue.DebugLog("CheckResources  Complete");
            // The add group is left out of this list; Update fetches it later in the background.
            ResmgrNative.Instance.taskState.Clear();
			List<string> groups = new List<string>();
			groups.Add(GetDefaultGroupName());
			groups.Add(GetStartGroupName());
			m_downList = ResmgrNative.Instance.GetNeedDownloadRes(groups);
			AppEngine.timeStarted = Time.realtimeSinceStartup;
			if (m_downList.Count > 0)
			{
				// Both branches download; off a local network the only difference is the logged
				// prompt.
				if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
				{
					Download();
				}
				else
				{
					GlobalValue.DebugLog("推荐使用WLAN下载，检测到您当前WLAN还未打开或连接，是否继续下载？");
					Download();
				}
			}
			else
			{
				DownloadFinish();
			}
		}
		else
		{
			Debug.LogError("检查热更资源报错  Error: " + err);
			// Only an error whose Source is FORCE_UPDATE shows the store prompt; any other error
			// checks again.
			if (err.Source == "FORCE_UPDATE")
			{
				if (m_forceUpdate != null)
				{
					m_forceUpdate();
					m_forceUpdate = null;
				}
			}
			else
			{
				// The stored callbacks are passed back in, so a repeated check still reaches the
				// same finish and force-update handlers.
				DownloadStartRes(m_startFinish, m_forceUpdate);
			}
		}
    }

    float m_tryDownloadAddTime;
    private const float E_TRY_DOWNLOAD_ADD_TIME = 180;

        public void Download()
	{

		DownStartTime = Time.time;
		m_isDownloading = true;
		m_sumDownloadSize = 0;
		m_lastDownloadedSize = 0;
		m_debugTime = 0;
		m_startTime = Time.realtimeSinceStartup;
		// Per-item callback: success and FileNotFound are ignored, and TimeOut queues the item for
		// another round in DownloadFinish.
		Action<ResInfo, System.Exception> onFinish = delegate (ResInfo info, Exception e)
		{
			if (e == null)
			{
				return;
			}
			GlobalValue.DebugError("----------" + e.Message);
			switch (e.Message)
			{
				case "FileNotFound":
					break;
				case "TimeOut":
					GlobalValue.DebugError("++++++++++++++++++++++++++++");
					this.m_downRedoList.Add(info);
					break;
			}
		};
		// Sizes are summed while each download starts, so items of 300 and 700 give
		// m_sumDownloadSize 1000.
		foreach (ResInfo info in m_downList)
		{
			info.Download(onFinish, true);
			m_sumDownloadSize += info.size;
		}

		ResmgrNative.Instance.WaitForTaskFinish(DownloadFinish);
	}

	public float GetDownloadPercent()
	{
		// Float math keeps the fraction: 500 downloaded of 2000 gives 1.0*500/2000*100 = 25.
		// Update truncates the result to int for the delegate.
		return 1.0f * GetDownloadedSize() / m_sumDownloadSize * 100f;
	}

	int GetDownloadedSize()
	{
		// Only items in the downloaded state count, so a partly fetched file adds nothing until it
		// completes.
		int result = 0;
		foreach (ResInfo info in m_downList)
		{
			if (info.state == ResState.ResState_UseDownloaded)
			{
				result += info.size;
			}
		}
		return result;
	}

	float m_lastDownloadedSize;

	float m_debugTime;

	public int GetDownloadSpeed()
	{
		int curSize = GetDownloadedSize();
		// This is the growth since the previous call divided by m_debugTime, which Update has just
		// taken past 1 s. For example, going from 100000 to 350000 in 1.25 s gives 200000 per
		// second.
		int result = (int)((curSize - m_lastDownloadedSize) / m_debugTime);
		
		m_lastDownloadedSize = curSize;
		
		return result;
	}
	
	/// <summary>
	/// With remote true, the remote version is also stored under LocalResVer, which later local
	/// reads return. A missing remote version gives 0, and a local read before any save gives 1.
	/// </summary>
	public int GetResVerNumber(bool remote)
	{
		if (remote)
		{
			RemoteVersion ver = ResmgrNative.Instance.verRemote;
			if(ver != null)
			{
				PlayerPrefs.SetInt("LocalResVer",ver.ver);

				return ver.ver;
			}
		}
		else
		{
			return PlayerPrefs.GetInt("LocalResVer", 1);
		}
		return 0;
    }

	enum DownloadType
	{
		 Start = 0,
		 Add = 1,
		 CheckAdd = 2,
	}
}
