/*
 * Builds a level for a seed and checks its shape. Only the start room is open, powered and holds
 * the crystal, every door joins two rooms one room size apart, and both first heroes stand in the
 * start room. The same seed gives the same layout, and adjacent rooms' depths differ by at most
 * one.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class GenerationTests
	{
		private static string Layout(Dungeon dungeon)
		{
			// Turns the level into one sorted text of room names, cut at the first '#', with their
			// positions, so two levels compare as a single string whatever order their rooms come
			// in.
			return string.Join(" ", dungeon.StaticContainer.GetComponentsInChildren<Room>(true).Select(room => room.name.Split('#')[0] + "@" + room.transform.position).OrderBy(name => name));
		}

		[Fact]
		public void DungeonGenerator2BuildsALevelFromTheTemplatesForASeedJoinsNeighboursWithDoorsAndSpawnsTheFirstHeroesInTheOpenStartRoom()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			string layout = Layout(dungeon);

			Room start = dungeon.StartRoom;
			Assert.True(start.IsStartRoom && start.IsVisible && start.IsPowered);
			Assert.Equal(new[] { start }, DungeonScene.OpenRooms());
			Assert.NotNull(start.CrystalModuleSlot);
			Assert.True(start.MajorModule.IsCrystal);
			Door[] doors = Object.FindObjectsOfType<Door>();
			Assert.NotEmpty(doors);
			Assert.All(doors, door => Assert.Equal(GamePrefab.RoomSize, Vector3.Distance(door.Room1.transform.position, door.Room2.transform.position)));
			Assert.Equal(2, Hero.ActiveRecruitedHeroes.Count);
			Assert.All(Hero.ActiveRecruitedHeroes, hero => Assert.Same(start, hero.MoverCpnt.CurrentRoom));

			// A second game with seed 7 must reproduce the first layout exactly.
			Assert.Equal(layout, Layout(DungeonScene.Create(7)));

			// A room's depth counts the rooms from the start room by the shortest way, so neighbours differ by one at most.
			Room[] rooms = DungeonScene.Create(1).StaticContainer.GetComponentsInChildren<Room>(true);
			Assert.All(rooms, room => Assert.All(room.AdjacentRooms, adjacent => Assert.InRange(adjacent.Depth - room.Depth, -1, 1)));
		}
	}
}
