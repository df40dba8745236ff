// The game's own resource download listener (missing from the first commit), set on DownloadManager.

public interface DownloadDelegate
{
    void DownloadSize(int byteSize);
    /// <summary>Whole percent from 0 to 100.</summary>
    void DownloadProgress(int progress);
    /// <summary>Bytes per second.</summary>
    void DownloadSpeed(int speed);
    void DownloadFinish();
}
