namespace solvodex
{
    /// <summary>
    /// A message posted through GUIMessageCenter; messageID picks the handlers it reaches.
    /// </summary>
    public class MessageBase
    {
        public MessageType messageID;
    }
}
