// Stand-in for the Unity engine's Rigidbody: a physics body; forces change its velocities, nothing is simulated.
namespace UnityEngine
{
	/// <summary>A body whose forces change its kept linear and angular velocities; no simulation moves it.</summary>
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; } = true;
		public float mass { get; set; } = 1f;
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }

		public void AddForce(Vector3 force)
		{
			this.AddForce(force, ForceMode.Force);
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			this.velocity += this.Change(force, mode);
		}

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			this.angularVelocity += this.Change(torque, mode);
		}

		private Vector3 Change(Vector3 v, ForceMode mode)
		{
			if (this.isKinematic)
			{
				return Vector3.zero;
			}
			switch (mode)
			{
				case ForceMode.Force: return v * (Time.fixedDeltaTime / this.mass);
				case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
				case ForceMode.Impulse: return v / this.mass;
				default: return v;
			}
		}
	}
}
