// Stand-in for the Unity engine's CapsuleCollider: a capsule shape.
namespace UnityEngine
{
	/// <summary>A capsule along a local axis (0 x, 1 y, 2 z).</summary>
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		internal override void GetLocalBox(out Vector3 center, out Vector3 size)
		{
			center = this.center;
			size = Vector3.one * (this.radius * 2f);
			size[this.direction] = Mathf.Max(this.height, this.radius * 2f);
		}
	}
}
