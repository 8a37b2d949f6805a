/*
 * XML-serializable entry under the Item root: the ID is an attribute, and name, duration, year and
 * thumbnail are text elements. Duration and year stay strings rather than numbers.
 */
using System.Xml.Serialization;

[XmlRoot("Item")]
public class SourceItem
{
    [XmlAttribute("ID")]
    public string Id  { get; set; }

    [XmlElement("Name", IsNullable = false)]
    public string Name  { get; set; }

    [XmlElement("Duration", IsNullable = false)]
    public string Duration
    {
        get;
        set;
    }

    [XmlElement("Year", IsNullable = false)]
    public string Year
    {
        get;
        set;
    }

    [XmlElement("Thumbnail", IsNullable = false)]
    public string thumbnail
    {
        get;
        set;
    }
}
