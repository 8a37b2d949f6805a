/// <summary>
/// Start of the cinema when it runs on its own, without the launcher. IsVip says whether the user
/// may pick the seascape room; nothing in this tree grants it, so it stays false.
/// </summary>
public class CinemaStandaloneLauncher : MonoBehaviourSingleton<CinemaStandaloneLauncher>
{
    public bool IsVip { get; private set; }
}
