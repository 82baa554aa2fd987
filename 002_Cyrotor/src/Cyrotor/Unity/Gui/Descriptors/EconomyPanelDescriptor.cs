namespace Cyrotor.Unity.Gui.Descriptors
{
	/// <summary>
	/// Describes an economy panel; the game describes none.
	/// </summary>
	public class EconomyPanelDescriptor
	{
	}
}
