using solvodex;

/// <summary>
/// The lines of a subtitle file read from a remote (LAN shared) video's folder.
/// </summary>
public class RemoteSrtReadMessage : MessageBase
{
    private readonly string[] _srtContent;

    public RemoteSrtReadMessage(string[] content, MessageType id)
    {
        _srtContent = content;
        messageID = id;
    }

    public string[] SrtContent
    {
        get { return _srtContent; }
    }
}
