using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Class that describes a min room surface max total value depth ranges class
/// </summary>
public class MinRoomSurfaceMaxTotalValueDepthRangesConfig<T> : MaxTotalValueDepthRangesConfig<T>
    where T : DepthRangeConfig
{
    #region Properties

    /// <summary>
    /// Gets or sets the "MinRoomSurface" property
    /// </summary>
    [XmlAttribute("MinRoomSurface")]
    public int MinRoomSurface { get; private set; }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the value in the range
    /// </summary>
    /// <param name="roomOpeningNumber">Room opening number</param>
    /// <param name="roomSurface">Room surface</param>
    /// <param name="totalSpawnCount">Total spawn count</param>
    /// <returns>Depth range value</returns>
    public override int GetValue(int roomOpeningNumber = 0, int roomSurface = 0, int totalSpawnCount = 0, int dungeonLevelFrom = 0, int dungeonLevelTo = 0)
    {
        // If the room surface is lower than the min one, prevent any spawn
        if (this.MinRoomSurface >= 0 && roomSurface < this.MinRoomSurface)
        {
            // Rooms smaller than MinRoomSurface get 0 before any range or cap is checked; a
            // negative MinRoomSurface turns this check off.
            return 0;
        }

        return base.GetValue(roomOpeningNumber, roomSurface, totalSpawnCount, dungeonLevelFrom, dungeonLevelTo);
    }

    #endregion
}
