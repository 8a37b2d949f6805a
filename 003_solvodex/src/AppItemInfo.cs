/// <summary>
/// An app's details as the store sends them (body.appDetail), read with LitJson: the field names
/// are the JSON keys. The key "double" is a C# keyword, so AppInfoWindow copies it into szDouble
/// itself; commentatorcount is set from the comment list, not read.
/// </summary>
public class AppItemInfo
{
    public string id;
    public string title;
    public string packagename;
    public string price;
    public string size;
    public string downloadnum;
    public string source;
    public string content;
    public string cover;
    public string ispaid;
    public double score;
    public string single;
    public string szDouble;
    public string head;
    public string touch;
    public int commentatorcount;
}
