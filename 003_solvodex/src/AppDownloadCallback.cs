/// <summary>
/// Progress and completion report of an app package downloader.
/// </summary>
public delegate void AppDownloadCallback(AppFileInfo info, AppDownloadAction action);
