/// <summary>
/// What a row of the Wi-Fi list shows: the network's name, capabilities, state text and icon
/// path, and its key. A struct: WifiManager reads and clears the fields of its _curData before
/// any network was chosen.
/// </summary>
public struct WifiItemData
{
    public string name;
    public string capabilities;
    public string state;
    public string icon;
    public string key;
}
