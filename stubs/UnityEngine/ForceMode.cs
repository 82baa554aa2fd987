// Stand-in for the Unity engine's ForceMode: how Rigidbody.AddForce applies its vector.
namespace UnityEngine
{
	/// <summary>Force (mass, time), Acceleration (time), Impulse (mass) or VelocityChange (neither).</summary>
	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2,
	}
}
