/*
 * Adds a chance roll to a min-max depth range. The inherited value comes back only when a uniform
 * random draw is at or under the evolving chance; otherwise the result is 0.
 */
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class ChancesMinMaxValueDepthRangeConfig : MinMaxValueDepthRangeConfig
{
    [XmlElement(Type = typeof(EvolutiveValueConfig), ElementName = "Chances")]
    public EvolutiveValueConfig Chances { get; private set; }

    public override int GetValue(int roomOpeningNumber = 0, int roomSurface = 0, int totalSpawnCount = 0)
    {
        // Makes the opening number relative to the range's Start, so Start 3 and opening 5 give 2.
        // Both the chance lookup and the base call receive this shifted value.
        roomOpeningNumber -= Start; // Start by 0

        if (Random.Range(0f, 1f) <= Chances.GetValue(roomOpeningNumber, roomSurface))
        {
            return base.GetValue(roomOpeningNumber, roomSurface, totalSpawnCount);
        }

        return 0;
    }
}
