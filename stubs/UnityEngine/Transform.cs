// Stand-in for the Unity engine's Transform: position, rotation and scale in a parent/child hierarchy (world = parent * local).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();

		private Transform parentTransform;

		internal Transform()
		{
			this.localPosition = Vector3.zero;
			this.localRotation = Quaternion.identity;
			this.localScale = Vector3.one;
		}

		public Vector3 localPosition { get; set; }

		public Quaternion localRotation { get; set; }

		public Vector3 localScale { get; set; }

		public Transform parent
		{
			get { return this.parentTransform; }
			set { this.SetParent(value, true); }
		}

		public int childCount
		{
			get { return this.children.Count; }
		}

		public Vector3 position
		{
			get { return this.parentTransform == null ? this.localPosition : this.parentTransform.TransformPoint(this.localPosition); }
			set { this.localPosition = this.parentTransform == null ? value : this.parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return this.parentTransform == null ? this.localRotation : this.parentTransform.rotation * this.localRotation; }
			set { this.localRotation = this.parentTransform == null ? value : Quaternion.Inverse(this.parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			// In this stub, lossyScale is the plain per-axis product of the local scales up the
			// chain, with every rotation ignored. Unity derives it from the world matrix, so a
			// non-uniformly scaled parent that is also rotated gives other values there.
			get { return this.parentTransform == null ? this.localScale : Vector3.Scale(this.parentTransform.lossyScale, this.localScale); }
		}

		public Vector3 eulerAngles
		{
			get { return this.rotation.eulerAngles; }
			set { this.rotation = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return this.rotation * Vector3.forward; }
			set { this.rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return this.rotation * Vector3.right; }
			set { this.rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return this.rotation * Vector3.up; }
			set { this.rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		/// <summary>Moves under a new parent (null: to the root), keeping the world pose when <paramref name="worldPositionStays"/>.</summary>
		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if (newParent == this.parentTransform)
			{
				return;
			}
			bool wasActive = this.gameObject.activeInHierarchy;
			Vector3 worldPosition = this.position;
			Quaternion worldRotation = this.rotation;
			Vector3 worldScale = this.lossyScale;
			if (this.parentTransform != null)
			{
				this.parentTransform.children.Remove(this);
			}
			this.parentTransform = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
			}
			if (worldPositionStays)
			{
				this.position = worldPosition;
				this.rotation = worldRotation;
				Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
				this.localScale = new Vector3(Transform.Divide(worldScale.x, parentScale.x), Transform.Divide(worldScale.y, parentScale.y), Transform.Divide(worldScale.z, parentScale.z));
			}
			this.gameObject.HierarchyActiveChanged(wasActive);
		}

		private static float Divide(float value, float by)
		{
			return by == 0f ? value : value / by;
		}

		public Transform GetChild(int index)
		{
			// An index out of range throws the list's ArgumentOutOfRangeException in this stub,
			// whereas Unity throws a UnityException that reports the child as out of bounds.
			return this.children[index];
		}

		/// <summary>The child at that path of names ("a/b"), or null.</summary>
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				current = current.children.Find(c => c.name == part);
				if (current == null)
				{
					return null;
				}
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return this.Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return this.children.ToArray().GetEnumerator();
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 inParent = this.localPosition + this.localRotation * Vector3.Scale(this.localScale, point);
			return this.parentTransform == null ? inParent : this.parentTransform.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 inParent = this.parentTransform == null ? point : this.parentTransform.InverseTransformPoint(point);
			Vector3 unrotated = Quaternion.Inverse(this.localRotation) * (inParent - this.localPosition);
			return new Vector3(Transform.Divide(unrotated.x, this.localScale.x), Transform.Divide(unrotated.y, this.localScale.y), Transform.Divide(unrotated.z, this.localScale.z));
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			this.position += relativeTo == Space.World ? translation : this.rotation * translation;
		}

		/// <summary>Turns the transform by <paramref name="angle"/> degrees about the world axis through <paramref name="point"/>.</summary>
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			this.position = point + turn * (this.position - point);
			this.rotation = turn * this.rotation;
		}

		internal override void DestroyNow()
		{
			Debug.LogError("Destroying the transform component is not allowed.");
		}
	}
}
