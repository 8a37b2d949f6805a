/// <summary>
/// One user comment on an app (an entry of body.list), read with LitJson: the field names are the
/// JSON keys.
/// </summary>
public class CommnetItemInfo
{
    public string nickname;
    public string content;
    public string avatar;
}
