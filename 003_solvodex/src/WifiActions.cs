/// <summary>
/// States the device's Wi-Fi status callback reports (MessageWifiStatus.state). STATE_CONNECTED
/// is 1: RecommendList and VidAppListScroll read state 1 as connected. The other values are not
/// shown by the code; they only have to match what the native side sends.
/// </summary>
public enum WifiActions
{
    STATE_CONNECTED = 1,
    STATE_CONNECT_IGNORED_ISCONNECTING = 2,
    STATE_AUTH_FAILED = 3,
    STATE_SCANING_RESULT = 4,
    STATE_SCANING = 5,
    STATE_DISABLE = 6
}
