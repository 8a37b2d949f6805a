/*
 * XML-serializable record for one video download, with the id as an attribute and the other fields
 * as elements. The manager treats the record as finished once downloadnum reaches a nonzero
 * totalnum.
 */
using System.Xml.Serialization;

[XmlRoot("Info")]
public class M3U8FileInfo
{
    [XmlAttribute("ID")]
    public string id
    {
        get;
        set;
    }

    [XmlElement("Name", IsNullable = false)]
    public string name  { get; set; }

    [XmlElement("Image", IsNullable = false)]
    public string image
    {
        get;
        set;
    }

    [XmlElement("Duration", IsNullable = false)]
    public string duration
    {
        get;
        set;
    }

    [XmlElement("Year", IsNullable = false)]
    public string year
    {
        get;
        set;
    }

    /// <summary>
    /// Zero means the total is not known yet, and the manager then treats the item as unfinished.
    /// </summary>
    [XmlElement("TotalNum", IsNullable = false)]
    public int totalnum
    {
        get;
        set;
    }

    [XmlElement("DownloadNum", IsNullable = false)]
    public int downloadnum
    {
        get;
        set;
    }

    [XmlElement("Mode", IsNullable = false)]
    public int mode
    {
        get;
        set;
    }
}
