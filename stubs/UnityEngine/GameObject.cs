// Stand-in for the Unity engine's GameObject: a named, activatable holder of components in the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		internal bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			Host.gameObjects.Add(this);
			this.transform = new Transform();
			this.Attach(this.transform);
		}

		public Transform transform { get; private set; }

		/// <summary>
		/// Any int is kept here, while Unity logs an error and leaves the layer unchanged for a
		/// value outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// Any string is accepted here, while Unity throws when the tag is not defined in the
		/// project's tag settings.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool isStatic { get; set; }

		public bool activeSelf
		{
			get { return this.active; }
		}

		public bool activeInHierarchy
		{
			get { return this.active && !this.destroyed && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
		}

		public Renderer renderer { get { return this.GetComponent<Renderer>(); } }
		public Collider collider { get { return this.GetComponent<Collider>(); } }

		/// <summary>Activates or deactivates the object; components of objects that become active or inactive in the hierarchy get Awake/OnEnable or OnDisable.</summary>
		public void SetActive(bool value)
		{
			bool before = this.activeInHierarchy;
			this.active = value;
			this.HierarchyActiveChanged(before);
		}

		internal void HierarchyActiveChanged(bool before)
		{
			bool after = this.activeInHierarchy;
			if (before != after)
			{
				this.Propagate(after);
			}
		}

		private void Propagate(bool nowActive)
		{
			if (this.destroyed)
			{
				return;
			}
			foreach (Component component in this.components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && !behaviour.destroyed)
				{
					if (nowActive)
					{
						if (!this.activeInHierarchy)
						{
							return;
						}
						behaviour.Activate();
					}
					else
					{
						behaviour.Deactivate();
					}
				}
			}
			foreach (Transform child in this.transform.children.ToArray())
			{
				if (child.gameObject.active)
				{
					child.gameObject.Propagate(nowActive);
				}
			}
		}

		internal void Attach(Component component)
		{
			component.gameObject = this;
			this.components.Add(component);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)this.AddComponent(typeof(T));
		}

		/// <summary>Adds a component of the given type (and the components it requires); it is awoken at once when the object is active in the hierarchy.</summary>
		public Component AddComponent(Type componentType)
		{
			Component component = this.AddComponentQuiet(componentType);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null && this.activeInHierarchy)
			{
				behaviour.Activate();
			}
			return component;
		}

		internal Component AddComponentQuiet(Type componentType)
		{
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in require.types)
				{
					if (required != null && this.GetComponent(required) == null)
					{
						this.AddComponent(required);
					}
				}
			}
			return this.AttachNew(componentType);
		}

		internal Component AttachNew(Type componentType)
		{
			Component component = (Component)Activator.CreateInstance(componentType, true);
			this.Attach(component);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null)
			{
				Host.behaviours.Add(behaviour);
			}
			return component;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in this.components)
			{
				if (!component.destroyed && type.IsInstanceOfType(component))
				{
					return component;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)this.GetComponent(typeof(T));
		}

		public Component[] GetComponents(Type type)
		{
			return this.components.FindAll(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T[] GetComponents<T>()
		{
			return Array.ConvertAll(this.GetComponents(typeof(T)), c => (T)(object)c);
		}

		public Component GetComponentInChildren(Type type)
		{
			if (!this.activeInHierarchy)
			{
				return null;
			}
			Component component = this.GetComponent(type);
			if (component != null)
			{
				return component;
			}
			foreach (Transform child in this.transform.children)
			{
				component = child.gameObject.GetComponentInChildren(type);
				if (component != null)
				{
					return component;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)this.GetComponentInChildren(typeof(T));
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			this.CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Array.ConvertAll(this.GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
		}

		private void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !this.activeInHierarchy)
			{
				return;
			}
			found.AddRange(this.GetComponents(type));
			foreach (Transform child in this.transform.children)
			{
				child.gameObject.CollectInChildren(type, includeInactive, found);
			}
		}

		public void SendMessage(string methodName, object value)
		{
			this.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			this.SendMessage(methodName, null, options);
		}

		/// <summary>Calls the named method (public or not) on every MonoBehaviour of this active object.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (this.activeInHierarchy)
			{
				foreach (Component component in this.components.ToArray())
				{
					if (component is MonoBehaviour && !component.destroyed && Host.CallMessage(component, methodName, value))
					{
						received = true;
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		/// <summary>The first active object with that name, or a path of names ("a/b") from a root object.</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			foreach (GameObject gameObject in Host.gameObjects)
			{
				if (gameObject.destroyed || !gameObject.activeInHierarchy || gameObject.name != parts[parts.Length - 1])
				{
					continue;
				}
				Transform transform = gameObject.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					if (i == 0 && parts[0].Length == 0)
					{
						match = transform.parent == null;
						break;
					}
					transform = transform.parent;
					match = transform != null && transform.name == parts[i];
				}
				if (match)
				{
					return gameObject;
				}
			}
			return null;
		}

		internal override void DestroyNow()
		{
			foreach (Transform child in this.transform.children.ToArray())
			{
				child.gameObject.DestroyNow();
			}
			for (int i = this.components.Count - 1; i >= 0; i--)
			{
				if (!(this.components[i] is Transform))
				{
					this.components[i].DestroyNow();
				}
			}
			if (this.transform.parent != null)
			{
				this.transform.parent.children.Remove(this.transform);
			}
			this.transform.destroyed = true;
			this.destroyed = true;
			Host.gameObjects.Remove(this);
		}
	}
}
