namespace Cyrotor.Unity.Game
{
	/// <summary>
	/// Acts in the game for one player, named by its PlayerID.
	/// </summary>
	public class PlayerController
	{
		public string PlayerID { get; set; }
	}
}
