namespace solvodex
{
    /// <summary>
    /// A file operation reported by the device library: a delete of one file, or an image count.
    /// </summary>
    public class MessageFileManager : MessageBase
    {
        public enum optype
        {
            DELETE,
            COUNT_IAMGE
        }

        public optype type;
        public bool success;
        public string file;
    }
}
