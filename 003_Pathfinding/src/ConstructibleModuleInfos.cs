/// <summary>
/// A module the dungeon can build now (its blueprint is known), with the industry it costs.
/// </summary>
public class ConstructibleModuleInfos
{
	public string ModuleName;
	public float IndustryCost;
}
