// Stand-in for the Unity engine's CharacterController: a capsule moved by code; nothing blocks it.
namespace UnityEngine
{
	/// <summary>
	/// A character capsule. With no physics scene there is no ground and nothing to collide
	/// with, so moves go through unhindered, without gravity, and the character counts as grounded.
	/// </summary>
	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public Vector3 velocity { get; private set; }
		public bool isGrounded { get { return true; } }

		/// <summary>Moves at speed (units per second, y ignored) for this frame's Time.deltaTime.</summary>
		public bool SimpleMove(Vector3 speed)
		{
			speed.y = 0f;
			this.velocity = speed;
			this.transform.position += speed * Time.deltaTime;
			return this.isGrounded;
		}

		internal override void GetLocalBox(out Vector3 center, out Vector3 size)
		{
			center = this.center;
			size = new Vector3(this.radius * 2f, Mathf.Max(this.height, this.radius * 2f), this.radius * 2f);
		}
	}
}
