// Stand-in for the Unity engine's Collider: a physics shape, known by its world bounds to the ray casts and the trigger pass.
namespace UnityEngine
{
	/// <summary>A physics shape. Its world bounds follow the transform; bodies do not collide.</summary>
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = this.transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		/// <summary>The world box holding the shape.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 center, size;
				this.GetLocalBox(out center, out size);
				Matrix4x4 m = Matrix4x4.TRS(this.transform.position, this.transform.rotation, this.transform.lossyScale);
				Vector3 half = size * 0.5f;
				Vector3 extents = new Vector3(
					Mathf.Abs(m.m00) * half.x + Mathf.Abs(m.m01) * half.y + Mathf.Abs(m.m02) * half.z,
					Mathf.Abs(m.m10) * half.x + Mathf.Abs(m.m11) * half.y + Mathf.Abs(m.m12) * half.z,
					Mathf.Abs(m.m20) * half.x + Mathf.Abs(m.m21) * half.y + Mathf.Abs(m.m22) * half.z);
				return new Bounds(m.MultiplyPoint3x4(center), extents * 2f);
			}
		}

		/// <summary>The shape's box in local space; a point at the origin for a bare collider.</summary>
		internal virtual void GetLocalBox(out Vector3 center, out Vector3 size)
		{
			center = Vector3.zero;
			size = Vector3.zero;
		}
	}
}
