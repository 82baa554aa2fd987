// Stand-in for the Unity engine's Physics: ray casts against the world bounds of the enabled colliders.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Ray casts: a ray hits the box that holds each enabled collider of an active object whose layer is in the mask.</summary>
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = Physics.RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		/// <summary>The hits within the distance, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject gameObject in Host.gameObjects.ToArray())
			{
				if (gameObject.destroyed || !gameObject.activeInHierarchy || (layerMask & (1 << gameObject.layer)) == 0)
				{
					continue;
				}
				foreach (Component component in gameObject.components)
				{
					Collider collider = component as Collider;
					float enter;
					if (collider != null && !collider.destroyed && collider.enabled && Physics.Enter(ray, collider.bounds, out enter) && enter <= distance)
					{
						hits.Add(new RaycastHit { collider = collider, point = ray.Origin + ray.Direction * enter, distance = enter });
					}
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		/// <summary>The distance along the ray where it enters the box (0 from inside it); false when it misses.</summary>
		private static bool Enter(Ray ray, Bounds bounds, out float enter)
		{
			float near = 0f, far = float.PositiveInfinity;
			Vector3 min = bounds.min, max = bounds.max;
			for (int axis = 0; axis < 3; axis++)
			{
				float origin = ray.Origin[axis], direction = ray.Direction[axis];
				if (Mathf.Abs(direction) < 1e-8f)
				{
					if (origin < min[axis] || origin > max[axis])
					{
						enter = 0f;
						return false;
					}
					continue;
				}
				float t1 = (min[axis] - origin) / direction, t2 = (max[axis] - origin) / direction;
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			enter = near;
			return near <= far;
		}
	}
}
