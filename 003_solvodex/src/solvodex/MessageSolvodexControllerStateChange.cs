namespace solvodex
{
    /// <summary>
    /// The hand controller's connection state changed.
    /// </summary>
    public class MessageSolvodexControllerStateChange : MessageBase
    {
        public DayDreamConnectionState type;
    }
}
