using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class LevelEndTests
	{
		private static string SaveFilePath()
		{
			return (string)typeof(Dungeon).GetMethod("GetGameSaveFilePath", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		}

		private static string Label(Component panel, string name)
		{
			return ((AgePrimitiveLabel)panel.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel)).Text;
		}

		/// <summary>
		/// Wins the level as a hero plugging the crystal into an exit does, and waits for the end screen.
		/// </summary>
		private static void ReachExit(Dungeon dungeon)
		{
			dungeon.OnCrystalUnplugged();
			Host.RunFrames(2);
			dungeon.GameOver(true);
			DungeonScene.RunUntil(() => SingletonManager.Get<EndLevelScreen>().IsVisible || SingletonManager.Get<VictoryPanel>().IsVisible);
		}

		[Fact]
		public void SaveAndContinue()
		{
			Dungeon dungeon = DungeonScene.Create(5);
			Room room;
			DungeonScene.StartDoor(dungeon, out room).Open(dungeon.StartRoom, false, true);
			Host.RunFrame();
			dungeon.AddDust(50f, false);
			Assert.True(room.Power());
			room.BuildModule("MajorModule_Generator", true, true, true);
			ItemsTests.SpawnChest(dungeon, room, room.CenterPosition, "Sword");
			Host.RunFrames(3);
			int[] doors = Door.OpenedDoorIDsHistory.Select(d => d.DoorID).ToArray();
			string[] heroes = Hero.ActiveRecruitedHeroes.Select(h => (string)h.Config.Name).ToArray();
			float dust = dungeon.DustStock;
			Vector3[] rooms = Object.FindObjectsOfType<Room>().Select(r => r.transform.position).OrderBy(p => p.x).ThenBy(p => p.z).ToArray();

			DungeonScene.Panel<RequesterPanel>(null);
			DungeonScene.Panel<GameMenuPanel>(null);
			SingletonManager.Get<GameMenuPanel>().OnSaveQuitButtonClick(null);
			MenuScene.Click(SingletonManager.Get<RequesterPanel>(), "OnYesButtonClicked");
			Assert.Contains("GoBackToMainMenu", ViewScene.Calls(Services.GetService<IGameControlService>()));
			Assert.True(Dungeon.HasSaveFile());
			string key = PlayerPrefs.GetString("SaveValidationKey");
			byte[] save = File.ReadAllBytes(LevelEndTests.SaveFilePath());
			using (Cyrotor.IO.Archive archive = Cyrotor.IO.Archive.Open(LevelEndTests.SaveFilePath(), Cyrotor.IO.ArchiveMode.ReadOnly))
			{
				MemoryStream xml;
				Assert.True(archive.TryGet("DOTE.bin", out xml));
				Assert.Contains("<GameSaveData", System.Text.Encoding.UTF8.GetString(xml.ToArray()));
			}

			// Continue, in a new session of the game.
			dungeon = DungeonScene.Create(99, () =>
			{
				PlayerPrefs.SetString("SaveValidationKey", key);
				File.WriteAllBytes(LevelEndTests.SaveFilePath(), save);
				Assert.True(Dungeon.HasSaveFile());
				Dungeon.LoadSavedGame = true;
			});
			Assert.Equal(rooms, Object.FindObjectsOfType<Room>().Select(r => r.transform.position).OrderBy(p => p.x).ThenBy(p => p.z).ToArray());
			Assert.Equal(doors, Door.OpenedDoorIDsHistory.Select(d => d.DoorID).ToArray());
			room = UniqueIDManager.Get<Room>(room.UniqueID);
			Assert.True(room.IsVisible);
			Assert.True(room.IsPowered);
			Assert.NotNull(room.MajorModule);
			Assert.Equal(heroes, Hero.ActiveRecruitedHeroes.Select(h => (string)h.Config.Name).ToArray());
			Assert.Contains(Object.FindObjectsOfType<ItemHero>(), item => item.ParentRoom == room && !item.IsAcquired);
			Assert.Equal(dust, dungeon.DustStock);
			Assert.False(Dungeon.HasSaveFile());
		}

		[Fact]
		public void ADamagedSaveFileIsReportedAndNoGameStarts()
		{
			ViewScene.Start(ViewScene.Create());
			Dungeon dungeon = ViewScene.Singleton<Dungeon>();
			PlayerPrefs.SetString("SaveValidationKey", "Damaged");
			File.WriteAllText(LevelEndTests.SaveFilePath(), "damaged");
			List<string> log = new List<string>();
			Cyrotor.Diagnostics.MessageLoggedEventHandler logged = message => log.Add(message.Message);
			Cyrotor.Diagnostics.MessageLogged += logged;
			Dungeon.LoadSavedGame = true;
			try
			{
				Assert.True(Dungeon.HasSaveFile());
				dungeon.StartDungeon();
				Host.RunFrames(2);
			}
			finally
			{
				Cyrotor.Diagnostics.MessageLogged -= logged;
				Dungeon.LoadSavedGame = false;
			}

			Assert.Contains("Unable to load saved game from file!", log);
			Assert.Null(dungeon.Statistics);
		}

		[Fact]
		public void EndOfLevel()
		{
			Dungeon dungeon = DungeonScene.Create(2, null, typeof(GameControlManager));
			Hero hero = Hero.ActiveRecruitedHeroes[0];
			InventoryItem sword = dungeon.GeneralInventory.AvailableItems.First();
			hero.EquipmentSlots.First(slot => slot.CanEquipItem(sword)).EquipItem(sword, dungeon.GeneralInventory);
			dungeon.Statistics.IncrementStat(DungeonStatistics.Stat_KillCount, 3f);

			LevelEndTests.ReachExit(dungeon);
			EndLevelPanel panel = SingletonManager.Get<EndLevelPanel>();
			Assert.True(panel.IsVisible);
			Assert.Equal("3", LevelEndTests.Label(panel, "mobCountLabel"));
			Assert.Equal(dungeon.FoodStock.ToString(), LevelEndTests.Label(panel, "foodStockLabel"));

			MenuScene.Click(panel, "OnClickContinue");
			Assert.Equal(2, Dungeon.NextLevel);
			DungeonScene.RunUntil(() => !SingletonManager.Get<EndLevelScreen>().IsVisible);
			Assert.IsType<RuntimeState_Game>(Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState);

			// The game scene of the next level.
			string[] heroes = Hero.ActiveRecruitedHeroes.Select(h => (string)h.Config.Name).ToArray();
			dungeon = DungeonScene.Create(2, () => Dungeon.NextLevel = 2);
			Assert.Equal(2, dungeon.Level);
			Assert.Equal(heroes, Hero.ActiveRecruitedHeroes.Select(h => (string)h.Config.Name).ToArray());
			Assert.Contains(Hero.ActiveRecruitedHeroes.SelectMany(h => h.EquipmentSlots), slot => slot.EquippedItem != null && slot.EquippedItem.ItemConfig.Name == sword.ItemConfig.Name);

			LevelEndTests.ReachExit(dungeon);
			Assert.True(SingletonManager.Get<VictoryPanel>().IsVisible);
			Assert.False(SingletonManager.Get<EndLevelScreen>().IsVisible);
		}

		[Fact]
		public void GameOver()
		{
			Dungeon dungeon = DungeonScene.Create(4);
			dungeon.AddDust(-dungeon.DustStock, false);
			Assert.True(dungeon.IsGameOver);
			GameOverPanel panel = SingletonManager.Get<GameOverPanel>();
			DungeonScene.RunUntil(() => panel.IsVisible);

			MenuScene.Click(panel, "OnClickContinue");
			Assert.Contains("GoBackToMainMenu", ViewScene.Calls(Services.GetService<IGameControlService>()));
			DungeonScene.RunUntil(() => !panel.IsVisible);
		}

		[Fact]
		public void Merchant()
		{
			Dungeon dungeon = DungeonScene.Create(6);
			Inventory merchant = new Inventory("Merchant", dungeon.GetSimWrapper());
			InventoryItem sword = InventoryItem.BuildInventoryItem("Sword", "Rare", merchant);
			dungeon.AddDust(60f - dungeon.DustStock, false);

			Assert.True(sword.CanBeBought(dungeon.DustStock));
			dungeon.BuyItem(sword, dungeon.GeneralInventory, true);
			Assert.Equal(60f - sword.GetCost(), dungeon.DustStock);
			Assert.Contains(sword, dungeon.GeneralInventory.AvailableItems);
			Assert.DoesNotContain(sword, merchant.AvailableItems);

			dungeon.SellItem(sword, merchant, true);
			Assert.Equal(60f - sword.GetCost() + sword.GetSellingCost(), dungeon.DustStock);
			Assert.Contains(sword, merchant.AvailableItems);
			Assert.False(sword.CanBeBought(dungeon.DustStock));
		}
	}
}
