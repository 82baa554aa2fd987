// Stand-in for the Unity engine's BoxCollider: a box shape.
namespace UnityEngine
{
	/// <summary>A box given by its local centre and size.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override void GetLocalBox(out Vector3 center, out Vector3 size)
		{
			center = this.center;
			size = this.size;
		}
	}
}
