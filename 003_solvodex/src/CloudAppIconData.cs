/// <summary>
/// One app of the account's cloud list: its store id, icon address and package.
/// </summary>
public class CloudAppIconData
{
    public delegate void OnClickDelegate(CloudAppIconData data);

    public string id;
    public string iconurl;
    public AndroidPackage appdata;
    public OnClickDelegate onclick;
}
