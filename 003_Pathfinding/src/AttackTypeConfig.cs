/*
 * Describes an attack type loaded from XML: a named datatable element that says whether the attack
 * uses a projectile, how fast the projectile moves, and which sound-effect path it plays.
 */
using System.Xml;
using System.Xml.Serialization;
using Cyrotor.Unity.Framework;
using Cyrotor;

public class AttackTypeConfig : IDatatableElement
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

    [XmlAttribute("UseProjectile")]
    public bool UseProjectile { get; private set; }
    
    [XmlAttribute("ProjectileSpeed")]
    public float ProjectileSpeed { get; private set; }

    [XmlAttribute("SFXPath")]
    public string SFXPath { get; private set; }
}
