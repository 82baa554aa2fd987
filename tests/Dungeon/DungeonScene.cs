using System;
using System.Linq;
using Cyrotor.Unity.Framework;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A dungeon level started as the program starts one: the boot scene, then a new game through the
	/// game control service, its session, server and client, to the level generated from the game
	/// prefab's templates with its first heroes standing in the start room.
	/// </summary>
	internal static class DungeonScene
	{
		/// <summary>
		/// beforeStart runs at the main menu, before the new game (e.g. to set a save to continue).
		/// The seed is the engine's random seed when the game starts.
		/// </summary>
		public static Dungeon Create(int seed, Action beforeStart = null)
		{
			ViewScene.Boot();
			beforeStart?.Invoke();
			return DungeonScene.NewGame(seed);
		}

		/// <summary>
		/// Starts a new game from the main menu with the engine's random seed.
		/// </summary>
		public static Dungeon NewGame(int seed)
		{
			UnityEngine.Random.seed = seed;
			Services.GetService<IGameControlService>().StartNewGame();
			return DungeonScene.Started();
		}

		/// <summary>
		/// Runs until a level has started and its heroes stand ready.
		/// </summary>
		public static Dungeon Started()
		{
			DungeonScene.RunUntil(() => SingletonManager.Get<Dungeon>(false) != null && SingletonManager.Get<MainGameScreen>().IsVisible && Hero.ActiveRecruitedHeroes.Count > 0 && Hero.ActiveRecruitedHeroes.All(hero => hero.IsUsable));
			return SingletonManager.Get<Dungeon>();
		}

		/// <summary>
		/// Runs frames until the condition holds; fails after maxFrames.
		/// </summary>
		public static void RunUntil(Func<bool> condition, int maxFrames = 600)
		{
			for (int frame = 0; !condition(); frame++)
			{
				Assert.True(frame < maxFrames, "The condition did not hold within " + maxFrames + " frames.");
				Host.RunFrame();
			}
		}

		/// <summary>
		/// The opened rooms of the level.
		/// </summary>
		public static Room[] OpenRooms()
		{
			return UnityEngine.Object.FindObjectsOfType<Room>().Where(room => room.IsVisible).ToArray();
		}

		/// <summary>
		/// A closed door of the start room and the room behind it.
		/// </summary>
		public static Door StartDoor(Dungeon dungeon, out Room behind)
		{
			Door door = UnityEngine.Object.FindObjectsOfType<Door>().First(d => d.Room1 == dungeon.StartRoom || d.Room2 == dungeon.StartRoom);
			behind = door.Room1 == dungeon.StartRoom ? door.Room2 : door.Room1;
			return door;
		}
	}
}
