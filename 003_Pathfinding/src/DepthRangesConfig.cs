/*
 * Wraps an XML array of depth ranges. It reports whether any range matches one dungeon level or a
 * span of levels, and it picks one range to compute a value. The ranges are read in array order,
 * so the order of entries in the file changes what GetValue picks.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using System.Xml.Serialization;

public class DepthRangesConfig<T> where T : DepthRangeConfig
{
    [XmlArrayItem(ElementName = "DepthRange")]
    [XmlArray("DepthRanges")]
    public T[] DepthRanges { get; private set; }

    public virtual bool IsMatching(int dungeonLevel)
    {
        foreach (T depthRange in DepthRanges)
        {
            if (depthRange.IsMatching(dungeonLevel))
            {
                return true;
            }
        }

        return false;
    }

    public virtual bool IsMatching(int dungeonLevelFrom, int dungeonLevelTo)
    {
        foreach (T depthRange in DepthRanges)
        {
            if (depthRange.IsMatching(dungeonLevelFrom, dungeonLevelTo))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Keeps the last range that matches the levels and whose Start is at or below the opening
    /// number. It stops at the first matching range whose Start is higher, so matching ranges must
    /// be in ascending Start order. With Starts 0, 3, 6 and opening 4, the range at 3 is used. If
    /// no range qualifies, it logs an error and returns -1.
    /// </summary>
    public virtual int GetValue(int roomOpeningNumber = 0, int roomSurface = 0, int totalSpawnCount = 0, int dungeonLevelFrom = 0, int dungeonLevelTo = 0)
    {
        T depthRange = null;
        foreach (T range in DepthRanges)
        {
            if (!range.IsMatching(dungeonLevelFrom, dungeonLevelTo))
            {
                continue;
            }

            if (roomOpeningNumber < range.Start)
            {
                break;
            }

            depthRange = range;
        }
        
        if (depthRange == null)
        {
            Diagnostics.LogError("No matching range found");
            return -1;
        }

        return depthRange.GetValue(roomOpeningNumber, roomSurface, totalSpawnCount);
    }
}
