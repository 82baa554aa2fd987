using System;
using System.Xml.Serialization;

/// <summary>
/// Class that describes a minimum and maximum value pair
/// </summary>
public class MinMaxValueConfig
{
    #region Properties

    /// <summary>
    /// Gets or sets the MinValue value
    /// </summary>
    [XmlAttribute("MinValue")]
    public float MinValue { get; private set; }

    /// <summary>
    /// Gets or sets the MaxValue value
    /// </summary>
    [XmlAttribute("MaxValue")]
    public float MaxValue { get; private set; }

    #endregion

    #region Methods

    /// <summary>
    /// Gets a random value between the minimum and maximum value
    /// </summary>
    /// <returns>Random value</returns>
    public float GetRandomValueInRange()
    {
        // The float overload of UnityEngine.Random.Range, so both ends are inclusive.
        return UnityEngine.Random.Range(this.MinValue, this.MaxValue);
    }

    /// <summary>
    /// Overridden ToString method
    /// </summary>
    /// <returns>String message</returns>
    public override string ToString()
    {
        return string.Format("({0},{1})", this.MinValue, this.MaxValue);
    }

    #endregion
}
