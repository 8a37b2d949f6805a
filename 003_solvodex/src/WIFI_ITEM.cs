/// <summary>
/// One network of the Wi-Fi scan list: its name, capabilities, WifiState value and signal
/// strength in dBm.
/// </summary>
public struct WIFI_ITEM
{
    public string ssid;
    public string capabilities;
    public int state;
    public int RSSI;
}
