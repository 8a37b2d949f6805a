using UnityEngine;

/// <summary>
/// Switches the room around the screen (cinema, bedroom or seascape) and the lit or dimmed look
/// of the cinema. SwitchAllObj shows or hides the current room, for example while the light is
/// off or the view is locked.
/// </summary>
public class CinemaObjSwitchManager : MonoBehaviourSingleton<CinemaObjSwitchManager>
{
    public GameObject CinemaRoom, BedRoom, Seascape;
    public GameObject Cinema_Bright, Cinema_Dark;

    private VideoSceneType _room = VideoSceneType.Cinema;

    /// <summary>
    /// The look last chosen with SetSceneType; SwitchScene shows a look without changing it.
    /// </summary>
    public CinemaSceneType currentSceneType { get; private set; }

    public bool IsCinema { get { return _room == VideoSceneType.Cinema; } }
    public bool IsBedRoom { get { return _room == VideoSceneType.BedRoom; } }
    public bool IsSeascape { get { return _room == VideoSceneType.Seascape; } }

    public void SetSceneType(CinemaSceneType type)
    {
        currentSceneType = type;
    }

    public void SwitchScene(CinemaSceneType type)
    {
        Cinema_Bright.SetActive(type == CinemaSceneType.Cinema_Bright);
        Cinema_Dark.SetActive(type == CinemaSceneType.Cinema_Dark);
    }

    public void SwitchAllObj(bool on)
    {
        RoomObj(_room).SetActive(on);
    }

    public void SwitchToCinema()
    {
        SwitchRoom(VideoSceneType.Cinema);
        MonoBehaviourSingleton<CurtainManager>.Instance.RestoreCurtain();
    }

    public void SwitchToBedRoom()
    {
        SwitchRoom(VideoSceneType.BedRoom);
        MonoBehaviourSingleton<CurtainManager>.Instance.RestoreCurtain();
    }

    /// <summary>
    /// Callers pass false; nothing in the tree shows what true would change.
    /// </summary>
    public void SwitchToSeascape(bool flag)
    {
        SwitchRoom(VideoSceneType.Seascape);
        MonoBehaviourSingleton<CurtainManager>.Instance.InitSeascapeCurtain();
    }

    /// <summary>
    /// Only the new room stays active. The adapter's SceneType follows, so its default scene
    /// button is the room shown, and the setting bar swaps its seat and size entries to suit.
    /// </summary>
    private void SwitchRoom(VideoSceneType room)
    {
        _room = room;
        CinemaRoom.SetActive(room == VideoSceneType.Cinema);
        BedRoom.SetActive(room == VideoSceneType.BedRoom);
        Seascape.SetActive(room == VideoSceneType.Seascape);
        MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.SceneType = room;
        MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.currentActiveSettingBar.AdaptSettingbarToScene();
    }

    private GameObject RoomObj(VideoSceneType room)
    {
        switch (room)
        {
            case VideoSceneType.BedRoom:
                return BedRoom;
            case VideoSceneType.Seascape:
                return Seascape;
            default:
                return CinemaRoom;
        }
    }
}
