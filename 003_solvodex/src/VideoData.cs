/// <summary>
/// A poster of a film (or, in the store lists, of an app): VideoUrl is the address of its details,
/// which a click opens.
/// </summary>
public class VideoData : PosterData
{
    public string VideoId;
    public string VideoUrl;
}
