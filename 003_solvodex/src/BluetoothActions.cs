/// <summary>
/// States the device's Bluetooth status callback reports (MessageBTStatus.state); the STATE_
/// values are also a device's state in Bluetooth_Item. BTScrollControl labels device states 6
/// not connected, 7 connecting, 9 paired and 10 connected, which gives the four values here; the
/// others are not shown by the code and only have to match what the native side sends.
/// </summary>
public enum BluetoothActions
{
    ACTION_DISCOVERY_FINISHED = 1,
    ACTION_FOUND = 2,
    ACTION_DEVICE_ON = 3,
    ACTION_DEVICE_OFF = 4,
    STATE_BOND_NONE = 5,
    STATE_DISCONNECTED = 6,
    STATE_CONNECTING = 7,
    STATE_BOND_BONDING = 8,
    STATE_BOND_BONDED = 9,
    STATE_CONNECTED = 10
}
