// Stand-in for the Unity engine's Component: a part attached to a GameObject, forwarding to it.
namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		/// <summary>
		/// A component made here without a GameObject gives a null transform and keeps its own
		/// name, where Unity always reads these through the owning GameObject.
		/// </summary>
		public Transform transform
		{
			get { return this.gameObject == null ? null : this.gameObject.transform; }
		}

		internal override string GetName()
		{
			return this.gameObject == null ? base.GetName() : this.gameObject.name;
		}

		internal override void SetName(string value)
		{
			if (this.gameObject == null)
			{
				base.SetName(value);
			}
			else
			{
				this.gameObject.name = value;
			}
		}

		public Renderer renderer { get { return this.GetComponent<Renderer>(); } }
		public Collider collider { get { return this.GetComponent<Collider>(); } }
		public Camera camera { get { return this.GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return this.GetComponent<Rigidbody>(); } }
		public Light light { get { return this.GetComponent<Light>(); } }
		public Animation animation { get { return this.GetComponent<Animation>(); } }

		public T GetComponent<T>()
		{
			return this.gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return this.gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return this.gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return this.gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName, object value)
		{
			this.gameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			this.gameObject.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			this.gameObject.SendMessage(methodName, value, options);
		}

		internal override void DestroyNow()
		{
			if (this.gameObject != null)
			{
				this.gameObject.components.Remove(this);
			}
			base.DestroyNow();
		}
	}
}
