/// <summary>
/// Marks a setting bar that has the play mode buttons (CinemaModeBtn).
/// </summary>
public interface ICinemaModeBtn
{
}
