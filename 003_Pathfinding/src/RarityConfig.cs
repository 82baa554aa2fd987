/*
 * Weighted rarity entry with a cost, tied by its Name to the ItemHeroRarityConfig that holds a
 * colour.
 */
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;

[XmlType("Rarity")]
public class RarityConfig : ProbabilityConfig
{
    public RarityConfig()
    {
    }

    [XmlAttribute("Cost")]
    public float Cost { get; private set; }

    // Item's rarity give their colour
    public ItemHeroRarityConfig GetItemHeroRarityConfig()
    {
        IDatabase<ItemHeroRarityConfig> itemHeroRarityConfigDatabase = Databases.GetDatabase<ItemHeroRarityConfig>(false);
        Diagnostics.Assert(itemHeroRarityConfigDatabase != null);

        ItemHeroRarityConfig itemHeroRarityConfig = null;
        // Stays null when no ItemHeroRarityConfig shares this Name.
        itemHeroRarityConfigDatabase.TryGetValue(this.Name, out itemHeroRarityConfig);

        return itemHeroRarityConfig;
    }

    public string GetRarityColorHexaValue()
    {
        // This empty string is returned when no matching rarity config is found.
        string colorHexaKey = string.Empty;
        ItemHeroRarityConfig itemHeroRarityConfig = GetItemHeroRarityConfig();
        if (itemHeroRarityConfig != null)
            AgeUtils.ColorToHexaKey(itemHeroRarityConfig.ColorValue, out colorHexaKey);

        return colorHexaKey;
    }
}
