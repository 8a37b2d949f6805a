/// <summary>
/// What an app package downloader reports to its listener.
/// </summary>
public enum AppDownloadAction
{
    UPDATE_CONFIG,
    DOWNLOAD_ALL_FINISHED
}
