/// <summary>
/// What a video-group page lists: apps, 3D films or 360 films.
/// </summary>
public enum WindowType
{
    WINDOW_TYPE_APP,
    WINDOW_TYPE_3DVIDEO,
    WINDOW_TYPE_360VIDEO
}
