using System;
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;
using UnityEngine;

/// <summary>
/// Class that describes a Min-Max range config
/// </summary>
public class MinMaxValueDepthRangeConfig : DepthRangeConfig
{
    /// <summary>
    /// Gets or sets the MinValue value
    /// </summary>
    [XmlElement(Type = typeof(EvolutiveValueConfig), ElementName = "MinValue")]
    public EvolutiveValueConfig MinValue { get; private set; }

    /// <summary>
    /// Gets or sets the MaxValue value
    /// </summary>
    [XmlElement(Type = typeof(EvolutiveValueConfig), ElementName = "MaxValue")]
    public EvolutiveValueConfig MaxValue { get; private set; }

    /// <summary>
    /// Gets a value within the min and max range
    /// </summary>
    /// <param name="roomOpeningNumber"></param>
    /// <param name="totalSpawnCount"></param>
    /// <returns>Value within the range</returns>
    public override int GetValue(int roomOpeningNumber = 0, int roomSurface = 0, int totalSpawnCount = 0)
    {
        // Depth is counted from this range's Start, so the evolutive values grow from zero depth
        // at the start of the range.
        roomOpeningNumber -= this.Start;
        // The integer overload excludes the upper bound. Rounded values of 2 and 5 give 2, 3 or 4,
        // and equal values return that value.
        return UnityEngine.Random.Range(
            Mathf.RoundToInt(MinValue.GetValue(roomOpeningNumber, roomSurface)),
            Mathf.RoundToInt(MaxValue.GetValue(roomOpeningNumber, roomSurface)));
    }
}
