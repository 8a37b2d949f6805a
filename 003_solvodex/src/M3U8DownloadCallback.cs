/// <summary>
/// Progress and completion report of a video downloader.
/// </summary>
public delegate void M3U8DownloadCallback(M3U8FileInfo info, M3U8DownloadAction action);
