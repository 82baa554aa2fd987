// Stand-in for the Unity engine's RaycastHit: what a physics ray struck.
namespace UnityEngine
{
	/// <summary>One hit of a ray cast.</summary>
	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public float distance { get; set; }
	}
}
