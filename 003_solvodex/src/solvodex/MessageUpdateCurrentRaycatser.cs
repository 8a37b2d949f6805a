namespace solvodex
{
    /// <summary>
    /// Asks the pointer input to switch the raycaster in use; type is the flag the sender sets.
    /// </summary>
    public class MessageUpdateCurrentRaycatser : MessageBase
    {
        public bool type;
    }
}
