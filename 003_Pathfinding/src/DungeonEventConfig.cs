/// <summary>
/// A dungeon event entry that adds nothing to ProbabilityConfig; it only gives the XML array its
/// own element type.
/// </summary>
public class DungeonEventConfig : ProbabilityConfig
{
}
