/*
 * XML-serializable record under the Info root, with a name attribute, an address element and an
 * integer handedness element.
 */
using System.Xml.Serialization;

[XmlRoot("Info")]
public class SolvodexControllerInfo
{
    [XmlAttribute("_name")]
    public string Name { get; set; }

    [XmlElement("_addr", IsNullable = false)]
    public string Addr
    {
        get;
        set;
    }

    [XmlElement("_handedness", IsNullable = false)]
    public int Handedness
    {
        get;
        set;
    }
}
