namespace Cyrotor.Unity.Simulation
{
	/// <summary>
	/// How a modifier's value combines with the property value; modifiers of equal priority apply
	/// in this order.
	/// </summary>
	public enum ModifierOperation
	{
		Addition,
		Subtraction,
		Multiplication,
		Division,
		Power,
		Percent
	}
}
