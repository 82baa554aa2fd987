namespace Cyrotor.Unity.Game
{
	/// <summary>
	/// Places things at world positions.
	/// </summary>
	public class WorldPositionningService
	{
	}
}
