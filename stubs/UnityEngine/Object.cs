// Stand-in for the Unity engine's Object: base of every engine object (naming, cloning, destruction, lookup).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private string objectName;

		internal bool destroyed;

		public string name
		{
			get { return this.GetName(); }
			set { this.SetName(value); }
		}

		internal virtual string GetName()
		{
			return this.objectName;
		}

		internal virtual void SetName(string value)
		{
			this.objectName = value;
		}

		public override string ToString()
		{
			return this.name + " (" + this.GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			return other is Object && this == (Object)other;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x.destroyed;
			bool yNull = (object)y == null || y.destroyed;
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return (object)x == (object)y;
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object obj)
		{
			return obj != null;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, position, rotation);
		}

		/// <summary>Marks the object for destruction at the end of the current frame.</summary>
		public static void Destroy(Object obj)
		{
			Object.Destroy(obj, 0f);
		}

		/// <summary>Marks the object for destruction at the end of the frame once <paramref name="t"/> seconds (scaled) went by.</summary>
		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null || obj.destroyed)
			{
				return;
			}
			Host.pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DestroyImmediate(Object obj)
		{
			if ((object)obj == null || obj.destroyed)
			{
				return;
			}
			obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			this.destroyed = true;
		}

		/// <summary>Every live active GameObject or component of the given type, in an array of that type.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject gameObject in Host.gameObjects)
			{
				if (gameObject.destroyed || !gameObject.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(gameObject))
				{
					found.Add(gameObject);
				}
				foreach (Component component in gameObject.components)
				{
					if (!component.destroyed && type.IsInstanceOfType(component))
					{
						found.Add(component);
					}
				}
			}
			Object[] result = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
			found.CopyTo(result);
			return result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return (T[])Object.FindObjectsOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = Object.FindObjectsOfType(type);
			return found.Length == 0 ? null : found[0];
		}
	}
}
