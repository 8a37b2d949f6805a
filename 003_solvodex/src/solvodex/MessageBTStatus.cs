namespace solvodex
{
    /// <summary>
    /// The device's Bluetooth status callback: a BluetoothActions state.
    /// </summary>
    public class MessageBTStatus : MessageBase
    {
        public int state;
    }
}
