using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Class that describes a max total value depth ranges class
/// </summary>
public class MaxTotalValueDepthRangesConfig<T> : DepthRangesConfig<T>
    where T : DepthRangeConfig
{
    #region Properties

    /// <summary>
    /// Gets or sets the "MaxTotalValue" property
    /// </summary>
    [XmlAttribute("MaxTotalValue")]
    public int MaxTotalValue { get; private set; }

    #endregion

    #region Methods
    /// <summary>
    /// Gets the value in the range
    /// </summary>
    /// <param name="roomOpeningNumber"></param>
    /// <param name="totalSpawnCount"></param>
    /// <returns></returns>
    public override int GetValue(int roomOpeningNumber = 0, int roomSurface = 0, int totalSpawnCount = 0, int dungeonLevelFrom = 0, int dungeonLevelTo = 0)
    {
        // The base result is capped so that the running total never passes MaxTotalValue. For
        // example, with a cap of 10 and 7 already spawned, at most 3 are returned.
        int result = base.GetValue(roomOpeningNumber, roomSurface, totalSpawnCount, dungeonLevelFrom, dungeonLevelTo);
        if (this.MaxTotalValue >= 0)
        {
            // If totalSpawnCount already exceeds the cap, maxValue goes negative and so does the
            // result.
            int maxValue = this.MaxTotalValue - totalSpawnCount;
            if (result > maxValue)
            {
                result = maxValue;
            }
        }
        return result;
    }
    #endregion
}
