namespace solvodex
{
    /// <summary>
    /// A package installed or uninstalled by the device, with the device's return code.
    /// </summary>
    public class MessageHandlePackage : MessageBase
    {
        public string pkgName;
        public int returnCode;
    }
}
