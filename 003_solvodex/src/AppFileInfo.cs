/*
 * Adds an APK name and a local download path to the download record, serialized as ApkName and
 * path elements under the Info root.
 */
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

[XmlRoot("Info")]
public class AppFileInfo : M3U8FileInfo
{
    [XmlElement("ApkName", IsNullable = false)]
    public string apkName
    {
        get;
        set;
    }

    /// <summary>
    /// Local download path
    /// </summary>
    [XmlElement("path", IsNullable = false)]
    public string localPath
    {
        get;
        set;
    }
}
