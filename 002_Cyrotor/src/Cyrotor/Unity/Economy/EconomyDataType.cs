namespace Cyrotor.Unity.Economy
{
	/// <summary>
	/// The kinds of economy data a panel shows; the game names none.
	/// </summary>
	public enum EconomyDataType
	{
	}
}
