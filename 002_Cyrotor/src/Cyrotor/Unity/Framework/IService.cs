namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// Marks a service that Services can register and managers can bind.
	/// </summary>
	public interface IService
	{
	}
}
