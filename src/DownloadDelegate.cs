// The resource download listener, set on DownloadManager.

public interface DownloadDelegate
{
    void DownloadSize(int byteSize);
    /// <summary>Whole percent from 0 to 100.</summary>
    void DownloadProgress(int progress);
    /// <summary>Bytes per second.</summary>
    void DownloadSpeed(int speed);
    void DownloadFinish();
}
