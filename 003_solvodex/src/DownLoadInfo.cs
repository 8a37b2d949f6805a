/// <summary>
/// One segment of a playlist: its address and its place in the list.
/// </summary>
public class DownLoadInfo
{
    public string url;
    public int number;
    public string id;
}
