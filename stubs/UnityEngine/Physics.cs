// Stand-in for the Unity engine's Physics: ray casts; with no physics scene they hit nothing.
namespace UnityEngine
{
	/// <summary>Ray casts against the physics scene, which is empty: they hit nothing.</summary>
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			return new RaycastHit[0];
		}
	}
}
