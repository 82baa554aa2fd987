using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;

/// <summary>
/// Class that describes a generic game config
/// </summary>
public class GameConfig : IDatatableElement
{
    #region Properties

    /// <summary>
    /// Name of a game config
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
    /// Gets or sets the MaxRecruitedHeroCount value
    /// </summary>
    [XmlAttribute("MaxRecruitedHeroCount")]
    public int MaxRecruitedHeroCount { get; private set; }

    /// <summary>
    /// Gets or sets the HeroHealHealthAmount value
    /// </summary>
    [XmlAttribute("HeroHealHealthAmount")]
    public int HeroHealHealthAmount { get; private set; }

    /// <summary>
    /// Gets or sets the HeroHealFoodCost value
    /// </summary>
    [XmlAttribute("HeroHealFoodCost")]
    public int HeroHealFoodCost { get; private set; }
    
    /// <summary>
    /// Gets or sets the ShortLongAttackRangeThreshold value
    /// </summary>
    [XmlAttribute("ShortLongAttackRangeThreshold")]
    public float ShortLongAttackRangeThreshold { get; private set; }

    #endregion
}
