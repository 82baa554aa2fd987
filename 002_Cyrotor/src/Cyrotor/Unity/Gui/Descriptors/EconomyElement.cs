namespace Cyrotor.Unity.Gui.Descriptors
{
	/// <summary>
	/// One element of an economy panel; the game describes none.
	/// </summary>
	public class EconomyElement
	{
	}
}
