/*
 * Message carrying a mount path and whether that path is mounted.
 */
using solvodex;

public class NewDeviceMessage : MessageBase
{
    public string mountedPath;
    public bool isMounted;
}
