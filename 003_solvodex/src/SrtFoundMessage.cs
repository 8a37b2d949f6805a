using solvodex;

/// <summary>
/// The subtitle files found beside the video being played.
/// </summary>
public class SrtFoundMessage : MessageBase
{
    private readonly string[] _srtPaths;

    public SrtFoundMessage(string[] paths, MessageType id)
    {
        _srtPaths = paths;
        messageID = id;
    }

    public string[] SrtPaths
    {
        get { return _srtPaths; }
    }
}
