/*
 * Gathers one dungeon level's tuning from XML: bounds on room count, float densities of mobs and
 * props per tile, a height limit for single-light rooms, and several tables keyed by depth range.
 * The module slot tables hold ranges that roll a chance before giving a min-max value. The
 * difficulty and wave tables hold plain min-max ranges. Exit waves, dust loot, event combinations,
 * and the dungeon and room event lists are nested sub-configs.
 */
using System.Xml;
using System.Xml.Serialization;
using Cyrotor.Unity.Framework;
using Cyrotor;

public class DungeonLevelConfig : IDatatableElement
{
    #region IDatatableElement implementation

    [XmlIgnore]
    public StaticString Name { get; private set; }

    [XmlAttribute("Name")]
    public string XmlSerializableName
    {
        get { return Name; }
        set { Name = value; }
    }

    #endregion

    /// <summary>
    /// RoomMinCount and RoomMaxCount are separate attributes, and nothing here checks that the
    /// minimum is at or below the maximum.
    /// </summary>
    [XmlAttribute("RoomMinCount")]
    public int RoomMinCount { get; private set; }

    [XmlAttribute("RoomMaxCount")]
    public int RoomMaxCount { get; private set; }

    /// <summary>
    /// Mob and prop limits are floats per tile, not whole counts.
    /// </summary>
    [XmlAttribute("MaxMobPerTile")]
    public float MaxMobPerTile { get; private set; }

    [XmlAttribute("MinPropsPerTile")]
    public float MinPropsPerTile { get; private set; }

    [XmlAttribute("MaxPropsPerTile")]
    public float MaxPropsPerTile { get; private set; }

    [XmlAttribute("SingleLightRoomHeightLimit")]
    public int SingleLightRoomHeightLimit { get; private set; }

    /// <summary>
    /// These tables use ChancesMinMaxValueDepthRangeConfig ranges, whose GetValue returns 0
    /// whenever the chance roll fails. A room can therefore end up with no slots from a range.
    /// </summary>
    [XmlElement(Type = typeof(MinRoomSurfaceMaxTotalValueDepthRangesConfig<ChancesMinMaxValueDepthRangeConfig>), ElementName = "RoomMajorModuleSlotCountConfig")]
    public MinRoomSurfaceMaxTotalValueDepthRangesConfig<ChancesMinMaxValueDepthRangeConfig> RoomMajorModuleSlotCountConfig { get; private set; }

    [XmlElement(Type = typeof(MinRoomSurfaceMaxTotalValueDepthRangesConfig<ChancesMinMaxValueDepthRangeConfig>), ElementName = "RoomMinorModuleSlotCountConfig")]
    public MinRoomSurfaceMaxTotalValueDepthRangesConfig<ChancesMinMaxValueDepthRangeConfig> RoomMinorModuleSlotCountConfig { get; private set; }

    /// <summary>
    /// Plain tables: DepthRangesConfig.GetValue picks a range by level span and opening number and
    /// returns that range's value, or -1 when no range fits.
    /// </summary>
    [XmlElement(Type = typeof(DepthRangesConfig<MinMaxValueDepthRangeConfig>), ElementName = "RoomDifficultyValueConfig")]
    public DepthRangesConfig<MinMaxValueDepthRangeConfig> RoomDifficultyValueConfig { get; private set; }

    [XmlElement(Type = typeof(DepthRangesConfig<MinMaxValueDepthRangeConfig>), ElementName = "WaveCountConfig")]
    public DepthRangesConfig<MinMaxValueDepthRangeConfig> WaveCountConfig { get; private set; }

    [XmlElement(Type = typeof(DepthRangesConfig<MinMaxValueDepthRangeConfig>), ElementName = "WaveDifficultyConfig")]
    public DepthRangesConfig<MinMaxValueDepthRangeConfig> WaveDifficultyConfig { get; private set; }

    [XmlElement(Type = typeof(ExitWaveConfig), ElementName = "ExitWaveConfig")]
    public ExitWaveConfig ExitWaveConfig { get; private set; }

    [XmlElement(Type = typeof(DustLootConfig), ElementName = "DustLootConfig")]
    public DustLootConfig DustLootConfig { get; private set; }

    /// <summary>
    /// Each of these three arrays is a wrapper element that contains repeated children named after
    /// the item type.
    /// </summary>
    [XmlArray("EventCombinationConfigs")]
    [XmlArrayItem(Type = typeof(EventCombinationConfig), ElementName = "EventCombinationConfig")]
    public EventCombinationConfig[] EventCombinationConfigs { get; private set; }

    [XmlArray("DungeonEventConfigs")]
    [XmlArrayItem(Type = typeof(DungeonEventConfig), ElementName = "DungeonEventConfig")]
    public DungeonEventConfig[] DungeonEventConfigs { get; private set; }

    [XmlArray("RoomEventConfigs")]
    [XmlArrayItem(Type = typeof(RoomEventConfig), ElementName = "RoomEventConfig")]
    public RoomEventConfig[] RoomEventConfigs { get; private set; }
}
