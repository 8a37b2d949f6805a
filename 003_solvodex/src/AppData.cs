/// <summary>
/// A poster of an app: AppUrl is the address of its details, which a click opens.
/// </summary>
public class AppData : PosterData
{
    public string AppId;
    public string AppUrl;
}
