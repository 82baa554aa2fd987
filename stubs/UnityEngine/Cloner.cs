// Stand-in for the Unity engine's instantiation: deep-copies a GameObject hierarchy (or another object) as the serializer would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Copies objects for Instantiate: a GameObject tree is rebuilt first, with new components
	/// recorded in an original-to-copy map, then each component's fields are copied, so references
	/// to objects inside the tree point at their copies while others stay shared. Plain
	/// serializable classes, arrays and lists are deep-copied, nested classes down to seven levels.
	/// </summary>
	internal static class Cloner
	{
		private const int MaxDepth = 7;

		private static readonly Type[] ModelTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };

		/// <summary>Copies the object; a GameObject is copied with its components and children, references inside the copy pointing into the copy.</summary>
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Component component = original as Component;
			GameObject gameObject = component != null ? component.gameObject : original as GameObject;
			if (gameObject == null)
			{
				Type type = original.GetType();
				Object copy = (Object)(type.Assembly == typeof(Object).Assembly ? RuntimeHelpers.GetUninitializedObject(type) : Activator.CreateInstance(type, true));
				Cloner.CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = Cloner.CopyTree(gameObject, null, map, pairs);
			root.name = gameObject.name + "(Clone)";
			root.transform.localPosition = position ?? gameObject.transform.position;
			root.transform.localRotation = rotation ?? gameObject.transform.rotation;
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				Cloner.CopyFields(pair.Key, pair.Value, map, 0);
				Behaviour behaviour = pair.Key as Behaviour;
				if (behaviour != null)
				{
					((Behaviour)pair.Value).isEnabled = behaviour.isEnabled;
				}
			}
			root.active = gameObject.active;
			root.HierarchyActiveChanged(false);
			return component != null ? (Object)map[component] : root;
		}

		private static GameObject CopyTree(GameObject original, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject copy = new GameObject(original.name);
			copy.active = false;
			copy.transform.SetParent(parent, false);
			copy.layer = original.layer;
			copy.tag = original.tag;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			copy.transform.localScale = original.transform.localScale;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (Component component in original.components)
			{
				if (!(component is Transform) && !component.destroyed)
				{
					Component clone = copy.AttachNew(component.GetType());
					map[component] = clone;
					pairs.Add(new KeyValuePair<Component, Component>(component, clone));
				}
			}
			foreach (Transform child in original.transform.children)
			{
				Cloner.CopyTree(child.gameObject, copy.transform, map, pairs);
			}
			copy.active = original.active;
			return copy;
		}

		/// <summary>Copies the serialized fields (all fields of engine types), declared on the type and its bases.</summary>
		private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			for (Type type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				if (Array.IndexOf(Cloner.ModelTypes, type) >= 0)
				{
					continue;
				}
				bool engine = type.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engine || Cloner.IsSerialized(field))
					{
						field.SetValue(target, Cloner.CopyValue(field.GetValue(source), map, depth, engine));
					}
				}
			}
		}

		private static bool IsSerialized(FieldInfo field)
		{
			if (field.IsInitOnly || field.IsNotSerialized)
			{
				return false;
			}
			if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
			{
				return false;
			}
			return Cloner.IsSerializable(field.FieldType);
		}

		private static bool IsSerializable(Type type)
		{
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 && Cloner.IsSerializable(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Cloner.IsSerializable(type.GetGenericArguments()[0]);
			}
			return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| (type.IsClass && !type.IsAbstract && !type.IsGenericType && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type));
		}

		private static object CopyValue(object value, Dictionary<object, object> map, int depth, bool engine)
		{
			// A null field of a serializable class, array or list stays null in the copy, unlike
			// Unity, whose serializer gives such a field a new empty value.
			if (value == null || value is string || value.GetType().IsValueType)
			{
				return value;
			}
			object mapped;
			if (value is Object)
			{
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(Cloner.CopyValue(array.GetValue(i), map, depth, engine), i);
				}
				return copy;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					copy.Add(Cloner.CopyValue(item, map, depth, engine));
				}
				return copy;
			}
			if (engine && value is IDictionary)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					copy.Add(entry.Key, Cloner.CopyValue(entry.Value, map, depth, engine));
				}
				return copy;
			}
			if (engine || depth >= Cloner.MaxDepth || !Cloner.IsSerializable(type))
			{
				return value;
			}
			object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: RuntimeHelpers.GetUninitializedObject(type);
			Cloner.CopyFields(value, instance, map, depth + 1);
			return instance;
		}
	}
}
