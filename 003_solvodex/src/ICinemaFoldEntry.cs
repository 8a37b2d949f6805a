/// <summary>
/// Marks a setting bar whose entries fold and unfold secondary pages (CinemaFoldEntry).
/// </summary>
public interface ICinemaFoldEntry
{
}
