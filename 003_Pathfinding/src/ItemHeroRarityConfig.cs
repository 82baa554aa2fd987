using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;
using UnityEngine;

/// <summary>
/// Config for item/hero rarity
/// </summary>
public class ItemHeroRarityConfig : IDatatableElement
{
    #region Properties

    /// <summary>
    /// Name of a item hero rarity config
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
    /// Gets or sets the rarity color
    /// </summary>
    [XmlIgnore]
    public Color ColorValue { get; set; }

    /// <summary>
    /// Gets or sets the rarity color's red component
    /// </summary>
    [XmlAttribute]
    public float Red
    {
        get
        {
            return this.ColorValue.r;
        }
        set
        {
            // Each channel setter rebuilds the color and keeps the other two channels. The
            // three-argument Color constructor sets alpha to 1, so any alpha set earlier is lost.
            this.ColorValue = new Color(value, this.ColorValue.g, this.ColorValue.b);
        }
    }

    /// <summary>
    /// Gets or sets the rarity color's green component
    /// </summary>
    [XmlAttribute]
    public float Green
    {
        get
        {
            return this.ColorValue.g;
        }
        set
        {
            this.ColorValue = new Color(this.ColorValue.r, value, this.ColorValue.b);
        }
    }

    /// <summary>
    /// Gets or sets the rarity color's blue component
    /// </summary>
    [XmlAttribute]
    public float Blue
    {
        get
        {
            return this.ColorValue.b;
        }
        set
        {
            this.ColorValue = new Color(this.ColorValue.r, this.ColorValue.g, value);
        }
    }

    #endregion
}
