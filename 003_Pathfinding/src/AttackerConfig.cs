/*
 * Names an attacker in the XML datatable and points to its attack type with a plain string, not a
 * typed reference.
 */
using System.Xml;
using System.Xml.Serialization;
using Cyrotor.Unity.Framework;
using Cyrotor;

public class AttackerConfig : IDatatableElement
{
    #region IDatatableElement implementation

    [XmlIgnore]
    public StaticString Name { get; private set; }

    [XmlAttribute("Name")]
    public string XmlSerializableName
    {
        get { return Name; }
        set { Name = value; }
    }

    #endregion

    [XmlAttribute("AttackType")]
    public string AttackType { get; private set; }
}
