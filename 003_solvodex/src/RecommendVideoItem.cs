/// <summary>
/// A recommended film (an entry of recommendmovie or of the cinema's recommendation list), read
/// with LitJson: the field names are the JSON keys.
/// </summary>
public class RecommendVideoItem
{
    public string id;
    public string title;
    public string images;
}
