// Stand-in for the Unity engine's Bounds: an axis-aligned box given by centre and size.
namespace UnityEngine
{
	/// <summary>An axis-aligned box.</summary>
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.extents = size * 0.5f;
		}
		public Vector3 min { get { return this.center - this.extents; } }
		public Vector3 max { get { return this.center + this.extents; } }

		public bool Intersects(Bounds other)
		{
			Vector3 lo = this.min, hi = this.max, olo = other.min, ohi = other.max;
			return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
		}

	}
}
