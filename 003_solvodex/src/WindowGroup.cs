/// <summary>
/// The launcher's page groups that LauncherApp.ActiveWindowGroup opens.
/// </summary>
public enum WindowGroup
{
    WINDOW_GROUP_INVALID,
    WINDOW_GROUP_VIDEO,
    WINDOW_GROUP_ACTIVIATION,
    WINDOW_GROUP_USERMANAGER,
    WINDOW_GROUP_SEARCH
}
