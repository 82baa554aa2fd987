/*
 * A named line of dialog text read from XML. Unlike the other configs, it is not a datatable
 * element.
 */
using System.Xml;
using System.Xml.Serialization;
using Cyrotor;

public class DialogConfig
{
    [XmlIgnore]
    public StaticString Name { get; private set; }

    [XmlAttribute("Name")]
    public string XmlSerializableName
    {
        get { return Name; }
        set { Name = value; }
    }

    [XmlAttribute("Text")]
    public string Text { get; private set; }
}
