/*
 * Base for a level range that also has a Start opening number. Subclasses must override GetValue,
 * because this version logs an error and returns -1.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using System.Xml;
using System.Xml.Serialization;

public class DepthRangeConfig : LevelRangeConfig
{
    [XmlAttribute("Start")]
    public int Start { get; private set; }

    public virtual int GetValue(int roomOpeningNumber = 0, int roomSurface = 0, int totalSpawnCount = 0)
    {
        Diagnostics.LogError("GetValue method has to be implemented in child class");
        return -1;
    }
}
