/// <summary>
/// What a row of the Bluetooth list shows: the device's name, address, state text and icon path.
/// </summary>
public class BTItemData
{
    public string name;
    public string addr;
    public string state;
    public string icon;
}
