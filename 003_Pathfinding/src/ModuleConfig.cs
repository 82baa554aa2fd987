using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;

/// <summary>
/// Class that describes a module's config
/// </summary>
public class ModuleConfig : IDatatableElement
{
    #region Properties

    /// <summary>
    /// Name of a module config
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
    /// Gets or sets the IndustryCost value
    /// </summary>
    [XmlAttribute("IndustryCost")]
    public float IndustryCost { get; private set; }

    /// <summary>
    /// Gets or sets the BuildDuration value
    /// </summary>
    [XmlAttribute("BuildDuration")]
    public float BuildDuration { get; private set; }

    #endregion
}
