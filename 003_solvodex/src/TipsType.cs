/// <summary>
/// A tip's kind; the value indexes PopupTips' icons (warning, success, failure, favorite).
/// </summary>
public enum TipsType
{
    Warning,
    Success,
    Failure,
    Favorite
}
