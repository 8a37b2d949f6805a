/// <summary>
/// Which action button an app's details show: one of download, loading, download progress,
/// install or play.
/// </summary>
public enum ButtonState
{
    NORMAL,
    LOADING,
    DOWNLOADING,
    INSTALLING,
    PLAY
}
