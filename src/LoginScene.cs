/*
 * Acts as DownloadManager's download delegate while this scene exists, writing the download speed
 * and a completion message into TipObj's Text. Awake sets the delegate and OnDestroy sets it back
 * to null; the other scene hooks and the size and progress callbacks are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginScene : MonoBehaviour,iScene, DownloadDelegate
{
    public GameObject TipObj;
    public GameObject ResVerObj;
    public GameObject ClientVerObj;

	void Awake() {
        InitScene();
        DownloadManager.Instance.downloadDelegate = this;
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

    public void playSound(){
	}

    void Update()
    {

    }


    #region DownloadDelegate Methond

    public void DownloadSize(int byteSize)
    {
    }

    public void DownloadProgress(int progress)
    {
    }

    public void DownloadSpeed(int speed)
    {
        // CSharpUtils.NetByteSize formats the speed, shown per second; with no TipObj nothing is
        // written.
        string tip = string.Format("更新包下载速度 {0}/s", CSharpUtils.NetByteSize(speed));
        if (TipObj != null)
            TipObj.GetComponent<UnityEngine.UI.Text>().text = tip;
    }

    public void DownloadFinish()
    {
        if (TipObj != null)
            TipObj.GetComponent<UnityEngine.UI.Text>().text = "恭喜你，下载完成，请开始享受游戏";
    }

    #endregion

    public void OnDestroy()
    {
        CSingletonMonoBehaviour<DownloadManager>.Instance.downloadDelegate = null;
    }
}
