/// <summary>
/// Marks a setting bar that has the function entries (CinemaFunctionEntry).
/// </summary>
public interface ICinemaFunctionEntry
{
}
