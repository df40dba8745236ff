// Replacement for ResmgrNative (the resource hot-update manager): checks the CDN's version list and downloads the
// files that differ, over real HTTP (HttpClient with its default handler, so the standard http_proxy setting applies).
//
// Version list: the CDN's path "ver.txt"; the local copy is <persistentDataPath>/res/ver.txt, same format.
//   line 1   resource version (int)
//   line 2   lowest client version allowed (e.g. 1.0.0; compared with Application.version as System.Version)
//   then     one line per file: <group> <path> <size in bytes> <hash>
// Groups are "default", "start", "add". The hash is an opaque version string: a file is needed when the local list
// lacks its path or holds another hash for it. A file's URL is the base URL with "{0}" replaced by "/" + path (a base
// without "{0}" gets "/" + path appended). Downloaded files go to <persistentDataPath>/res/<path>.
// Network work runs on background tasks; every completion is handed to the main thread in Update().
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

public enum ResState { ResState_NeedDownload, ResState_Downloading, ResState_UseDownloaded }

/// <summary>One file of a version list.</summary>
public class ResInfo
{
	public string group, name, hash;
	public int size;
	public ResState state;
	internal Action<ResInfo, Exception> onFinish;
	internal bool recordLocal;

	/// <summary>Queues the download. onFinish(this, null), or (this, error) with Message "FileNotFound" or "TimeOut"
	/// (or the network's own message), runs in ResmgrNative.Update. With recordLocal a downloaded file enters the local list.</summary>
	public void Download(Action<ResInfo, Exception> onFinish, bool recordLocal)
	{
		this.onFinish = onFinish;
		this.recordLocal = recordLocal;
		List<ResInfo> tasks = ResmgrNative.Instance.taskState;
		if (!tasks.Contains(this)) tasks.Add(this);
	}
}

/// <summary>A parsed version list (the CDN's).</summary>
public class RemoteVersion
{
	public int ver;
	public string minClient = "0.0";
	/// <summary>The files by path.</summary>
	public readonly Dictionary<string, ResInfo> files = new Dictionary<string, ResInfo>();

	internal void Load(string text)
	{
		string[] lines = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
		ver = int.Parse(lines[0]);
		minClient = lines[1];
		foreach (string l in lines.Skip(2))
		{
			string[] f = l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			files[f[1]] = new ResInfo { group = f[0], name = f[1], size = int.Parse(f[2]), hash = f[3] };
		}
	}
}

/// <summary>The list of the files on disk, in the same format, kept as res/ver.txt.</summary>
public class LocalVersion : RemoteVersion
{
	internal string path;

	public void SaveGroups()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, ver + "\n" + minClient + "\n" +
			string.Concat(files.Values.Select(r => r.group + " " + r.name + " " + r.size + " " + r.hash + "\n")));
	}
}

public class ResmgrNative
{
	public static readonly ResmgrNative Instance = new ResmgrNative();
	HttpClient http;

	public RemoteVersion verRemote;
	public LocalVersion verLocal;
	/// <summary>Downloads queued or running, in order; a finished one leaves the list.</summary>
	public readonly List<ResInfo> taskState = new List<ResInfo>();
	readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();
	string url, root;
	int maxTasks = 1;
	Action waiter;

	/// <summary>Reads the local list, then fetches the remote one in the background; onChecked(null) or (error) runs in
	/// Update. A remote list asking a newer client than Application.version gives an error whose Source is "FORCE_UPDATE".
	/// groups: the groups checked; taskCount: downloads run at once; checkFiles: a listed file missing on disk is needed.</summary>
	public void BeginInit(string url, Action<Exception> onChecked, List<string> groups, int taskCount, bool checkFiles)
	{
		this.url = url;
		http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) }; // per check, so the proxy setting of the time applies
		maxTasks = Math.Max(1, taskCount);
		root = Application.persistentDataPath + "/res/";
		verLocal = new LocalVersion { path = root + "ver.txt" };
		if (File.Exists(verLocal.path)) verLocal.Load(File.ReadAllText(verLocal.path));
		string appVersion = Application.version;
		Task.Run(async () =>
		{
			var remote = new RemoteVersion();
			Exception err = null;
			try
			{
				remote.Load(Encoding.UTF8.GetString(await Fetch("ver.txt")));
				if (new Version(remote.minClient) > new Version(appVersion))
					err = new Exception("client " + appVersion + " is below " + remote.minClient) { Source = "FORCE_UPDATE" };
			}
			catch (Exception e) { err = e; }
			finished.Enqueue(() =>
			{
				if (err == null) Checked(remote, groups, checkFiles);
				onChecked(err);
			});
		});
	}

	void Checked(RemoteVersion remote, List<string> groups, bool checkFiles)
	{
		foreach (ResInfo r in remote.files.Values.ToList())
		{
			ResInfo l;
			if (!groups.Contains(r.group)) remote.files.Remove(r.name);
			else if (verLocal.files.TryGetValue(r.name, out l) && l.hash == r.hash && (!checkFiles || File.Exists(root + r.name)))
				r.state = ResState.ResState_UseDownloaded;
		}
		verRemote = remote;
		verLocal.ver = remote.ver;
		verLocal.minClient = remote.minClient;
	}

	async Task<byte[]> Fetch(string path)
	{
		string u = url.Contains("{0}") ? url.Replace("{0}", "/" + path) : url.TrimEnd('/') + "/" + path;
		try
		{
			using (HttpResponseMessage r = await http.GetAsync(u).ConfigureAwait(false))
			{
				if (r.StatusCode == HttpStatusCode.NotFound) throw new Exception("FileNotFound");
				r.EnsureSuccessStatusCode();
				return await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
			}
		}
		catch (TaskCanceledException) { throw new Exception("TimeOut"); }
	}

	/// <summary>Per frame: hands over finished work, starts queued downloads, then calls the WaitForTaskFinish callback
	/// once no download is left.</summary>
	public void Update()
	{
		Action a;
		while (finished.TryDequeue(out a)) a();
		int busy = taskState.Count(r => r.state == ResState.ResState_Downloading);
		foreach (ResInfo r in taskState.Where(r => r.state != ResState.ResState_Downloading).Take(maxTasks - busy).ToList())
			Start(r);
		if (taskState.Count == 0 && waiter != null)
		{
			a = waiter;
			waiter = null;
			a();
		}
	}

	void Start(ResInfo r)
	{
		r.state = ResState.ResState_Downloading;
		string file = root + r.name;
		Task.Run(async () =>
		{
			Exception err = null;
			try
			{
				byte[] data = await Fetch(r.name);
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllBytes(file, data);
			}
			catch (Exception e) { err = e; }
			finished.Enqueue(() =>
			{
				r.state = err == null ? ResState.ResState_UseDownloaded : ResState.ResState_NeedDownload;
				if (err == null && r.recordLocal) verLocal.files[r.name] = r;
				taskState.Remove(r);
				if (r.onFinish != null) r.onFinish(r, err);
			});
		});
	}

	/// <summary>The files of these groups that the local list lacks or holds with another hash (empty before the check).</summary>
	public List<ResInfo> GetNeedDownloadRes(List<string> groups)
	{
		if (verRemote == null) return new List<ResInfo>();
		return verRemote.files.Values.Where(r => groups.Contains(r.group) && r.state != ResState.ResState_UseDownloaded).ToList();
	}

	public ResInfo GetResInfo(string group, string name)
	{
		ResInfo r;
		return verRemote != null && verRemote.files.TryGetValue(name, out r) && r.group == group ? r : null;
	}

	/// <summary>Calls done in Update once no download is queued or running.</summary>
	public void WaitForTaskFinish(Action done) { waiter = done; }

	/// <summary>Drops the queued downloads not begun yet and the WaitForTaskFinish callback; running ones still finish.</summary>
	public void Stop()
	{
		taskState.RemoveAll(r => r.state != ResState.ResState_Downloading);
		waiter = null;
	}
}
