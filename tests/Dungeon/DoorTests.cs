/*
 * Drives door opening in generated levels in three ways: one start-room door opened twice, every
 * level opened room by room until no door separates an open room from a closed one, and a right
 * click fed through the mouse at a door's screen point. Each test waits on the game's turn
 * processing with DungeonScene.RunUntil.
 */
using System.Linq;
using Cyrotor.Unity.Framework;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class DoorTests
	{
		[Fact]
		public void OpeningADoorOpensTheFarRoomPlaysATurnWithItsIncomeAndEventsAndIsRecordedOnce()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			Room behind;
			Door door = DungeonScene.StartDoor(dungeon, out behind);
			dungeon.SetSimPropertyBaseValue("IndustryProd", 3f);
			int turn = dungeon.Turn, heroes = Object.FindObjectsOfType<Hero>().Length;
			float industry = dungeon.IndustryStock, dust = dungeon.DustStock;

			door.Open(dungeon.StartRoom, true, false);
			// The second Open call on the same door must not count again. The asserts below expect
			// one more turn, one history entry and an opened-door statistic of 1.
			door.Open(dungeon.StartRoom, true, false);
			// Waits until the far room is visible and no event is still triggering. It also waits
			// until the door compares equal to null, which for a destroyed Unity object is true.
			DungeonScene.RunUntil(() => behind.IsVisible && dungeon.EventTriggeringCount == 0 && door == null);

			Assert.Equal(turn + 1, dungeon.Turn);
			Assert.Equal(industry + 3f, dungeon.IndustryStock);
			Assert.True(dungeon.DustStock > dust);
			Assert.True(Mob.ActiveMobs.Count > 0 || Object.FindObjectsOfType<Hero>().Length > heroes);
			Assert.Equal(2, dungeon.OpenRoomsCount);
			Assert.Single(Door.OpenedDoorIDsHistory);
			Assert.Equal(1f, dungeon.Statistics.GetStat(DungeonStatistics.Stat_OpenedDoorCount));
		}

		[Theory]
		[InlineData(1)]
		[InlineData(3)]
		[InlineData(6)]
		public void ALevelOpenedRoomByRoomHoldsItsExitOnceItsLastRoomIsOpen(int seed)
		{
			Dungeon dungeon = DungeonScene.Create(seed);
			Door door;
			// Each pass picks a door with exactly one visible side and opens it from that side.
			// The loop ends once every door has both or neither of its rooms open.
			while ((door = Object.FindObjectsOfType<Door>().FirstOrDefault(d => d.Room1.IsVisible != d.Room2.IsVisible)) != null)
			{
				door.Open(door.Room1.IsVisible ? door.Room1 : door.Room2, true, true);
				DungeonScene.RunUntil(() => dungeon.EventTriggeringCount == 0, 900);
			}

			// For each of these seeds the level ends with four open rooms and exactly one crystal
			// slot marked as the exit.
			Assert.Equal(4, dungeon.OpenRoomsCount);
			Assert.Single(Object.FindObjectsOfType<CrystalModuleSlot>(), slot => slot.IsExitSlot);
		}

		[Fact]
		public void ARightClickOnANorthDoorOfTheStartRoomOpensIt()
		{
			Dungeon dungeon = DungeonScene.Create(12);
			// Picks a start-room door lying more than one unit north (greater z) of the room's
			// centre, so the mouse can be pointed at its projected screen position.
			Door door = Object.FindObjectsOfType<Door>().First(d => (d.Room1 == dungeon.StartRoom || d.Room2 == dungeon.StartRoom) && d.transform.position.z > dungeon.StartRoom.CenterPosition.z + 1f);
			Room behind = door.Room1 == dungeon.StartRoom ? door.Room2 : door.Room1;

			Host.MousePosition = Services.GetService<IGameCameraService>().WorldToScreenPoint(door.transform.position);
			Host.RunFrames(2);
			// Button 1 is the right mouse button; it is held for one frame and then released.
			Host.SetMouseButton(1, true);
			Host.RunFrame();
			Host.SetMouseButton(1, false);

			DungeonScene.RunUntil(() => behind.IsVisible, 900);
		}
	}
}
