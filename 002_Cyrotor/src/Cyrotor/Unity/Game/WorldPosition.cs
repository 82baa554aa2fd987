namespace Cyrotor.Unity.Game
{
	/// <summary>
	/// A position in the game's world.
	/// </summary>
	public struct WorldPosition
	{
	}
}
