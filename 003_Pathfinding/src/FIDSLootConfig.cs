using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;

/// <summary>
/// Class that describes FIDS loot configuration
/// </summary>
public class FIDSLootConfig : IDatatableElement
{
    #region Properties

    /// <summary>
    /// Name of a FIDS loot config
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
    /// Gets or sets the MinAmount value
    /// </summary>
    [XmlAttribute("MinAmount")]
    public int MinAmount { get; private set; }

    /// <summary>
    /// Gets or sets the MaxAmount value
    /// </summary>
    [XmlAttribute("MaxAmount")]
    public int MaxAmount { get; private set; }

    #endregion
}
