using System.Xml.Serialization;

/// <summary>
/// Class that describes dungeon level range
/// </summary>
public class LevelRangeConfig
{
    #region Default constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="LevelRangeConfig"/> class.
    /// </summary>
    public LevelRangeConfig()
    {
        // Default properties values
        this.LevelMin = -1;
        // A negative bound means that side is open, so the defaults match every level.
        this.LevelMax = -1;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the LevelMin value
    /// </summary>
    [XmlAttribute("LevelMin")]
    public int LevelMin { get; private set; }

    /// <summary>
    /// Gets or sets the LevelMax value
    /// </summary>
    [XmlAttribute("LevelMax")]
    public int LevelMax { get; private set; }

    #endregion

    #region Methods

    /// <summary>
    /// Checks if the given level matches with the level range
    /// </summary>
    /// <param name="dungeonLevel">Level to check</param>
    /// <returns>True if the level match with the level range</returns>
    public virtual bool IsMatching(int dungeonLevel)
    {
        // Both bounds are inclusive for a single level.
        if (this.LevelMin >= 0 && this.LevelMin > dungeonLevel)
        {
            return false;
        }
        if (this.LevelMax >= 0 && dungeonLevel > this.LevelMax)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks if a level range matches with the level range
    /// </summary>
    /// <param name="dungeonLevelFrom">Level from to check</param>
    /// <param name="dungeonLevelTo">Level to to check</param>
    /// <returns>True if the level match with the level range</returns>
    public virtual bool IsMatching(int dungeonLevelFrom, int dungeonLevelTo)
    {
        // A negative start is clamped to 0, and an end below the start collapses to the start.
        if (dungeonLevelFrom < 0)
        {
            dungeonLevelFrom = 0;
        }
        if (dungeonLevelTo < dungeonLevelFrom)
        {
            dungeonLevelTo = dungeonLevelFrom;
        }
        if (dungeonLevelFrom == dungeonLevelTo)
        {
            return this.IsMatching(dungeonLevelFrom);
        }
        // In the span test the bounds are inclusive, like the single-level overload. The span
        // matches when any part of it overlaps the range.
        if ((this.LevelMin < 0 || this.LevelMin <= dungeonLevelTo) &&
            (this.LevelMax < 0 || dungeonLevelFrom <= this.LevelMax))
        {
            return true;
        }
        if ((this.LevelMin < 0 || this.LevelMin < dungeonLevelTo) &&
            (this.LevelMax < 0 || dungeonLevelTo < this.LevelMax))
        {
            return true;
        }
        return false;
    }

    #endregion
}
