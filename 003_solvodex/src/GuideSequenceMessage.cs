using solvodex;

/// <summary>
/// Tells the home page which first-run guide page finished, and how.
/// </summary>
public class GuideSequenceMessage : MessageBase
{
    public GuideSequence win;
}
