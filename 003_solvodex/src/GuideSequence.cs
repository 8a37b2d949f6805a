/// <summary>
/// The first-run guide pages and the ways they end.
/// </summary>
public enum GuideSequence
{
    HELLOWORLD_WINDOW,
    GUIDEWIFI_WINDOW_SKIP,
    GUIDEWIFI_WINDOW_CONTINUE,
    BINDING_WINDOW
}
