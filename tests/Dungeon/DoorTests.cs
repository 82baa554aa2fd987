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
			door.Open(dungeon.StartRoom, true, false);
			DungeonScene.RunUntil(() => behind.IsVisible && dungeon.EventTriggeringCount == 0 && door == null);

			Assert.Equal(turn + 1, dungeon.Turn);
			Assert.Equal(industry + 3f, dungeon.IndustryStock);
			Assert.True(dungeon.DustStock > dust);
			Assert.True(Mob.ActiveMobs.Count > 0 || Object.FindObjectsOfType<Hero>().Length > heroes);
			Assert.Equal(2, dungeon.OpenRoomsCount);
			Assert.Single(Door.OpenedDoorIDsHistory);
			Assert.Equal(1f, dungeon.Statistics.GetStat(DungeonStatistics.Stat_OpenedDoorCount));
		}
	}
}
