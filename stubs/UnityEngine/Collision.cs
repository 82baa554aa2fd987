// Stand-in for the Unity engine's Collision: what OnCollisionEnter receives.
namespace UnityEngine
{
	/// <summary>A contact with another collider.</summary>
	public class Collision
	{
		public Collider collider { get; set; }
		public Rigidbody rigidbody { get { return this.collider != null ? this.collider.attachedRigidbody : null; } }
	}
}
