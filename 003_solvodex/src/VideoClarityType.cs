/// <summary>
/// Source quality; the names are also the names of the clarity buttons.
/// </summary>
public enum VideoClarityType
{
    SD,
    HD,
    UD
}
