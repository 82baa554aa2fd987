using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Cyrotor.Unity.Framework;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// A boot scene of the given managers and views under the game's application, with the
	/// services, the registry and the engine stand-in cleared.
	/// </summary>
	internal static class ViewScene
	{
		/// <summary>
		/// Points the engine at the game's data before anything fixes Framework.Path on first use,
		/// as the start does.
		/// </summary>
		[ModuleInitializer]
		internal static void PointAtData()
		{
			Host.DataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Data");
		}

		/// <summary>
		/// Clears the engine stand-in, the services, the registry and what earlier tests loaded
		/// into the databases.
		/// </summary>
		public static void Clear()
		{
			Host.Reset();
			Host.PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ViewTests" + System.IO.Path.GetRandomFileName());
			((IDictionary)typeof(Services).GetField("services", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			typeof(Cyrotor.Unity.Framework.Application).GetField("registry", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Databases.RollbackTo(0);
		}

		public static GameObject Create(params Type[] components)
		{
			ViewScene.Clear();
			GameObject root = new GameObject("Application");
			root.SetActive(false);
			root.AddComponent<Cyrotor.Endless.Dungeons.Application>();
			foreach (Type type in components)
			{
				root.AddComponent(type);
			}
			return root;
		}

		public static void Start(GameObject root)
		{
			root.SetActive(true);
			Host.RunFrames(5);
		}

		/// <summary>
		/// A service that answers default values and records the names of the calls made on it.
		/// </summary>
		public static T Fake<T>() where T : class, IService
		{
			T fake = DispatchProxy.Create<T, Recorder>();
			Services.AddService<T>(fake);
			return fake;
		}

		public static List<string> Calls(object fake)
		{
			return ((Recorder)fake).Calls;
		}

		/// <summary>
		/// A component registered as its type's singleton without waking it.
		/// </summary>
		public static T Singleton<T>() where T : Component
		{
			GameObject gameObject = new GameObject(typeof(T).Name);
			gameObject.SetActive(false);
			T component = gameObject.AddComponent<T>();
			SingletonManager.Set(component);
			return component;
		}

		/// <summary>
		/// Sets a field as the scene would set a serialised one.
		/// </summary>
		public static void Set(object target, string name, object value)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					field.SetValue(target, value);
					return;
				}
			}
			throw new ArgumentException(name);
		}

		public class Recorder : DispatchProxy
		{
			public readonly List<string> Calls = new List<string>();

			protected override object Invoke(MethodInfo method, object[] args)
			{
				this.Calls.Add(method.Name);
				return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
			}
		}
	}
}
