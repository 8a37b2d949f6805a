/// <summary>
/// The way MoveSelf moves its object.
/// </summary>
public enum Direction
{
    Up,
    Down,
    Left,
    Right
}
