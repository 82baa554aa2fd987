using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;

/// <summary>
/// Class that describes a hero's level config
/// </summary>
public class HeroLevelConfig : IDatatableElement
{
    #region Properties

    /// <summary>
    /// Name of a hero level config
    /// </summary>
    [XmlIgnore]
    public StaticString Name { get; private set; }

    /// <summary>
    /// [Serialization usage only]
    /// </summary>
    [XmlAttribute("Name")]
    public string XmlSerializableName
    {
        get
        {
            // Name is a StaticString, so the XML name goes through this string bridge both when
            // read and when written.
            return this.Name;
        }
        set
        {
            this.Name = value;
        }
    }

    /// <summary>
    /// Gets or sets the FoodCost value
    /// </summary>
    [XmlAttribute("FoodCost")]
    public float FoodCost { get; private set; }

    #endregion
}
