/*
 * Level end tests for loading a damaged save, winning a level, game over and merchant trade.
 * Private Dungeon members and panel labels are reached through reflection. ReachExit drives the
 * win sequence and waits for whichever end screen appears.
 */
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
			// The save path comes from a private static method, so the test writes to the same
			// file the game reads.
			return (string)typeof(Dungeon).GetMethod("GetGameSaveFilePath", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		}

		private static string Label(Component panel, string name)
		{
			// Reads the Text of a private label field of the panel.
			return ((AgePrimitiveLabel)panel.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel)).Text;
		}

		/// <summary>
		/// Wins the level as a hero plugging the crystal into an exit does, and waits for the end screen.
		/// </summary>
		private static void ReachExit(Dungeon dungeon)
		{
			// The crystal is unplugged and two frames run before GameOver(true) is called.
			dungeon.OnCrystalUnplugged();
			Host.RunFrames(2);
			dungeon.GameOver(true);
			// Either screen may appear. EndOfLevel shows that the first exit brings up
			// EndLevelScreen and the second brings up VictoryPanel.
			DungeonScene.RunUntil(() => SingletonManager.Get<EndLevelScreen>().IsVisible || SingletonManager.Get<VictoryPanel>().IsVisible);
		}

		[Fact]
		public void ADamagedSaveFileIsReportedAndNoGameStarts()
		{
			ViewScene.Boot();
			PlayerPrefs.SetString("SaveValidationKey", "Damaged");
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(LevelEndTests.SaveFilePath()));
			File.WriteAllText(LevelEndTests.SaveFilePath(), "damaged");
			MainMenuPanel menu = SingletonManager.Get<MainMenuPanel>();
			// The menu is hidden and shown again after the damaged file is written.
			menu.Hide(true);
			menu.Show();
			List<string> log = new List<string>();
			Cyrotor.Diagnostics.MessageLoggedEventHandler logged = message => log.Add(message.Message);
			Cyrotor.Diagnostics.MessageLogged += logged;
			try
			{
				MenuScene.Click(menu, "OnContinueButtonClick");
				DungeonScene.RunUntil(() => log.Contains("Unable to load saved game from file!"));
			}
			finally
			{
				// The handler is removed in finally so it stops collecting messages even if the
				// wait throws.
				Cyrotor.Diagnostics.MessageLogged -= logged;
			}

			// No statistics on the Dungeon singleton means no game was started from the damaged
			// file.
			Assert.Null(SingletonManager.Get<Dungeon>().Statistics);
		}

		[Fact]
		public void EndOfLevel()
		{
			Dungeon dungeon = DungeonScene.Create(2);
			Hero hero = Hero.ActiveRecruitedHeroes[0];
			InventoryItem sword = dungeon.GeneralInventory.AvailableItems.First();
			hero.EquipmentSlots.First(slot => slot.CanEquipItem(sword)).EquipItem(sword, dungeon.GeneralInventory);
			dungeon.Statistics.IncrementStat(DungeonStatistics.Stat_KillCount, 3f);

			LevelEndTests.ReachExit(dungeon);
			EndLevelPanel panel = SingletonManager.Get<EndLevelPanel>();
			Assert.True(panel.IsVisible);
			// The 3 kills added above appear on the panel as "3".
			Assert.Equal("3", LevelEndTests.Label(panel, "mobCountLabel"));
			Assert.Equal(dungeon.FoodStock.ToString(), LevelEndTests.Label(panel, "foodStockLabel"));

			string[] heroes = Hero.ActiveRecruitedHeroes.Select(h => (string)h.Config.Name).ToArray();
			MenuScene.Click(panel, "OnClickContinue");
			Assert.Equal(2, Dungeon.NextLevel);
			// Waits until the end screen is gone and a Dungeon singleton at level 2 exists, since
			// the next level is built anew.
			DungeonScene.RunUntil(() => !SingletonManager.Get<EndLevelScreen>().IsVisible && SingletonManager.Get<Dungeon>(false) != null && SingletonManager.Get<Dungeon>().Level == 2);
			Assert.IsType<RuntimeState_Game>(Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState);

			// The next level, in a new game prefab.
			dungeon = DungeonScene.Started();
			// The same heroes, in the same order, carry over to the next level.
			Assert.Equal(heroes, Hero.ActiveRecruitedHeroes.Select(h => (string)h.Config.Name).ToArray());
			// The equipped sword carries over on one of the heroes.
			Assert.Contains(Hero.ActiveRecruitedHeroes.SelectMany(h => h.EquipmentSlots), slot => slot.EquippedItem != null && slot.EquippedItem.ItemConfig.Name == sword.ItemConfig.Name);

			LevelEndTests.ReachExit(dungeon);
			Assert.True(SingletonManager.Get<VictoryPanel>().IsVisible);
			Assert.False(SingletonManager.Get<EndLevelScreen>().IsVisible);
		}

		[Fact]
		public void GameOver()
		{
			Dungeon dungeon = DungeonScene.Create(4);
			// Dust is lowered by its full stock, to zero, and that alone sets IsGameOver
			// immediately.
			dungeon.AddDust(-dungeon.DustStock, false);
			Assert.True(dungeon.IsGameOver);
			GameOverPanel panel = SingletonManager.Get<GameOverPanel>();
			DungeonScene.RunUntil(() => panel.IsVisible);

			MenuScene.Click(panel, "OnClickContinue");
			DungeonScene.RunUntil(() => !panel.IsVisible && SingletonManager.Get<MainMenuPanel>().IsVisible);
		}

		[Fact]
		public void Merchant()
		{
			Dungeon dungeon = DungeonScene.Create(6);
			Inventory merchant = new Inventory("Merchant", dungeon.GetSimWrapper());
			InventoryItem sword = InventoryItem.BuildInventoryItem("Sword", "Rare", merchant);
			// Sets the dust to exactly 60 by adding the difference from the current stock.
			dungeon.AddDust(60f - dungeon.DustStock, false);

			Assert.True(sword.CanBeBought(dungeon.DustStock));
			dungeon.BuyItem(sword, dungeon.GeneralInventory, true);
			Assert.Equal(60f - sword.GetCost(), dungeon.DustStock);
			Assert.Contains(sword, dungeon.GeneralInventory.AvailableItems);
			Assert.DoesNotContain(sword, merchant.AvailableItems);

			dungeon.SellItem(sword, merchant, true);
			// Selling adds the selling cost back and returns the sword to the merchant's
			// inventory.
			Assert.Equal(60f - sword.GetCost() + sword.GetSellingCost(), dungeon.DustStock);
			Assert.Contains(sword, merchant.AvailableItems);
			Assert.False(sword.CanBeBought(dungeon.DustStock));
		}
	}
}
