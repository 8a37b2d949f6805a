/// <summary>
/// The lit and the dimmed look of the cinema room.
/// </summary>
public enum CinemaSceneType
{
    Cinema_Bright,
    Cinema_Dark
}
