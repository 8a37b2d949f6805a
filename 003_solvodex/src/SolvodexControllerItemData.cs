using solvodex;

/// <summary>
/// What a row of the controller pairing list shows: the controller's name, address, connection
/// state and icon path.
/// </summary>
public class SolvodexControllerItemData
{
    public string name;
    public string addr;
    public DayDreamConnectionState state;
    public string icon;
}
