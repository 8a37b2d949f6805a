/// <summary>
/// What a video downloader reports to its listener.
/// </summary>
public enum M3U8DownloadAction
{
    UPDATE_CONFIG,
    DOWNLOAD_ALL_FINISHED,
    REFRESH
}
