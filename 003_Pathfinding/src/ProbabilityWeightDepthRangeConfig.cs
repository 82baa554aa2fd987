/*
 * Depth range entry whose value is an XML-loaded ProbabilityWeight, evaluated for the room's
 * opening count and surface.
 */
using System.Xml.Serialization;

public class ProbabilityWeightDepthRangeConfig : DepthRangeConfig
{
    public ProbabilityWeightDepthRangeConfig()
    {
    }
    #region Parameters
    [XmlElement(ElementName = "ProbabilityWeight", Type = typeof(EvolutiveValueConfig))]
    public EvolutiveValueConfig ProbabilityWeight { get; private set; }
    #endregion

    #region DepthRangeConfig
    public override int GetValue(int roomOpeningNumber = 0, int roomSurface = 0, int totalSpawnCount = 0)
    {
        // totalSpawnCount is ignored, and the cast truncates, so 2.9 becomes 2.
        return (int)this.ProbabilityWeight.GetValue(roomOpeningNumber, roomSurface);
    }
    #endregion
}
