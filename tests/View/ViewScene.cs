using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using Cyrotor.Unity.Framework;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// The boot scene that the start builds, on an engine stand-in, services, registry and databases
	/// cleared of earlier tests.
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
		/// Clears the engine stand-in, the services, the registry, what earlier tests loaded into the
		/// databases and the game's statics that outlive a game.
		/// </summary>
		public static void Clear()
		{
			Host.Reset();
			Host.PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ViewTests" + System.IO.Path.GetRandomFileName());
			((IDictionary)typeof(Services).GetField("services", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			typeof(Cyrotor.Unity.Framework.Application).GetField("registry", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Databases.RollbackTo(0);
			Hero.ActiveRecruitedHeroes.Clear();
			Door.OpenedDoorIDsHistory.Clear();
			Mob.ActiveMobs.Clear();
			UniqueIDManager.ClearDB();
			Dungeon.ResetGame();
			Dungeon.LoadSavedGame = false;
		}

		/// <summary>
		/// The start's boot scene, run until the main menu screen shows; the user's data is kept
		/// under the given folder, or a new one.
		/// </summary>
		public static GameObject Boot(string persistentDataPath = null)
		{
			ViewScene.Clear();
			if (persistentDataPath != null)
			{
				Host.PersistentDataPath = persistentDataPath;
			}
			GameObject application = Program.CreateBootScene();
			DungeonScene.RunUntil(() => SingletonManager.Get<MainMenuScreen>(false) != null && SingletonManager.Get<MainMenuScreen>().IsVisible);
			return application;
		}

		/// <summary>
		/// Adds a manager that the boot scene does not hold to the application and ignites it, as the
		/// application does with its own.
		/// </summary>
		public static T Ignite<T>(Action<T> preset = null) where T : Manager
		{
			T manager = GameObject.Find("Application").AddComponent<T>();
			if (preset != null)
			{
				preset(manager);
			}
			UnityCoroutine.StartCoroutine(manager, manager.Ignite());
			DungeonScene.RunUntil(() => manager.HasBeenIgnited);
			return manager;
		}
	}
}
