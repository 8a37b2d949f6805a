/*
 * XML-serializable record under the Video root, keyed by a title attribute, with a float last time
 * and an integer play mode.
 */
using System.Xml.Serialization;

[XmlRoot("Video")]
public class VideoPlayItem
{
    [XmlAttribute("_title")]
    public string Title { get; set; }

    [XmlElement("_lastTime", IsNullable = false)]
    public float LastTime
    {
        get;
        set;
    }

    [XmlElement("_playMode", IsNullable = false)]
    public int PlayMode
    {
        get;
        set;
    }
}
