using solvodex;

/// <summary>
/// The Wi-Fi connection changed to state.
/// </summary>
public class WifiMessage : MessageBase
{
    public WifiState state;
}
