using System.Xml.Serialization;

/// <summary>
/// Class that describes a value evolving with depth and room surface
/// </summary>
public class EvolutiveValueConfig
{
    #region Default constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="EvolutiveValueConfig"/> class.
    /// </summary>
    public EvolutiveValueConfig()
    {
        // Default properties values
        this.DepthBonus = 0;
        this.RoomSurfaceBonus = 0;
        // A negative MaxValue turns the cap off in GetValue.
        this.MaxValue = -1;
    }
    #endregion

    /// <summary>
    /// Gets or sets the StartValue value
    /// </summary>
    [XmlAttribute("StartValue")]
    public float StartValue { get; private set; }

    /// <summary>
    /// Gets or sets the DepthBonus value
    /// </summary>
    [XmlAttribute("DepthBonus")]
    public float DepthBonus { get; private set; }

    /// <summary>
    /// Gets or sets the RoomSurfaceBonus value
    /// </summary>
    [XmlAttribute("RoomSurfaceBonus")]
    public float RoomSurfaceBonus { get; private set; }

    /// <summary>
    /// Gets or sets the MaxValue value
    /// </summary>
    [XmlAttribute("MaxValue")]
    public float MaxValue { get; private set; }

    #region Methods
    /// <summary>
    /// Linear in depth and surface, then capped. For example StartValue 2, DepthBonus 0.5 and
    /// RoomSurfaceBonus 0.1 at depth 4 and surface 20 give 2 + 2 + 2 = 6, and a MaxValue of 5 cuts
    /// that to 5.
    /// </summary>
    public float GetValue(int depth, int roomSurface)
    {
        float result = this.StartValue;
        result += depth * this.DepthBonus;
        result += roomSurface * this.RoomSurfaceBonus;
        // Only the upper end is capped, so negative bonuses can take the result below StartValue
        // or below zero.
        if (this.MaxValue >= 0 && result > this.MaxValue)
        {
            result = this.MaxValue;
        }
        return result;
    }
    #endregion
}
