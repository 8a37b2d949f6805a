using UnityEngine;

/// <summary>
/// A window made of Poster slots. WinType is the kind of content its page shows (set when the
/// page opens); the posters are its Poster children in hierarchy order. Windows that registered
/// with LauncherApp hear of Wi-Fi connection changes through sendWifiBroadcast.
/// </summary>
public class PosterWindow : Window
{
    public WindowType WinType;

    private Poster[] _posters;

    public Poster[] GetPosterArray()
    {
        if (_posters == null)
        {
            _posters = GetComponentsInChildren<Poster>(true);
        }
        return _posters;
    }

    public Poster PosterByIndex(int index)
    {
        return GetPosterArray()[index];
    }

    public virtual void sendWifiBroadcast(int connection)
    {
    }
}
