namespace solvodex
{
    /// <summary>
    /// The device's Wi-Fi status callback: a WifiActions state and the network it concerns.
    /// </summary>
    public class MessageWifiStatus : MessageBase
    {
        public int state;
        public string name;
    }
}
