namespace solvodex
{
    /// <summary>
    /// A short notice to show for the given number of seconds.
    /// </summary>
    public class MessagePopNotification : MessageBase
    {
        public string text;
        public float seconds;

        public MessagePopNotification(MessageType id, string text, float seconds)
        {
            messageID = id;
            this.text = text;
            this.seconds = seconds;
        }
    }
}
