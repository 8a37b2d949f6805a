using solvodex;

/// <summary>
/// The system volume after a volume key, on the device's 0-150 scale.
/// </summary>
public class VolumeMessage : MessageBase
{
    public int value;
}
