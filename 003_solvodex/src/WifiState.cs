/// <summary>
/// A network's connection state, as the device reports it (compared as int; the values are the
/// ones GuideWifiWindow reads).
/// </summary>
public enum WifiState
{
    DISCONNECTED = 0,
    CONNECTED = 1,
    CONNECTING = 2
}
