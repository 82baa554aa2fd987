namespace Cyrotor.Unity.Game.Orders
{
	/// <summary>
	/// The answer to a posted order; it travels as an int.
	/// </summary>
	public enum PostOrderResponse
	{
		Processing,
		Processed,
		Succeeded,
		Error,
	}
}
