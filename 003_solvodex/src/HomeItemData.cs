/// <summary>
/// A poster of the home page or of a recommendation grid: ContentUrl is the address of its details,
/// which open in the video panel when IsMovie is set and in the app panel otherwise.
/// </summary>
public class HomeItemData : PosterData
{
    public string ContentUrl;
    public bool IsMovie;
}
