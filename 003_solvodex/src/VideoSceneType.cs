/// <summary>
/// The room around the screen; the names are also the names of the scene buttons, and the values
/// are the "renderscene" codes VideoSceneSet saves.
/// </summary>
public enum VideoSceneType
{
    BedRoom = 0,
    Seascape = 1,
    Cinema = 2
}
