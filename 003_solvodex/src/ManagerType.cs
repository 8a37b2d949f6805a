/// <summary>
/// The local manager's windows; each value is the window's index in LocalWindowManager's array.
/// </summary>
public enum ManagerType
{
    WINDOW_ORDER = 0,
    WINDOW_APP = 1,
    WINDOW_FILE = 2,
    WINDOW_CLOUDAPP = 3
}
