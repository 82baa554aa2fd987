using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.View;
using UnityEngine;
using Xunit;
using Application = Cyrotor.Unity.Framework.Application;

namespace Tests
{
	public class MenusInGameTests
	{
		private static string Text(Component panel, string label)
		{
			return MenuScene.Field<AgePrimitiveLabel>(panel, label).Text;
		}

		/// <summary>
		/// Adds a manager to the application and ignites it, as the application does with its own.
		/// </summary>
		private static T Ignite<T>(Action<T> preset = null) where T : Manager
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

		private static void IgniteResolution()
		{
			MenusInGameTests.Ignite<GameResolutionManager>(manager =>
			{
				ViewScene.Set(manager, "gameWidth", 1280);
				ViewScene.Set(manager, "gameHeight", 720);
			});
		}

		[Fact]
		public void TutorialIsShownOnceOnAFirstGame()
		{
			Dungeon dungeon = DungeonScene.Create(1);
			TutorialPanel tutorial = SingletonManager.Get<TutorialPanel>();
			Host.RunFrames(3);
			Assert.True(tutorial.IsVisible);
			Assert.Equal("Y", Application.Registry.GetValue("Options/Misc/TutorialAlreadyDisplayed"));

			tutorial.Hide(true);
			dungeon.StartDungeonPostDungeonGeneration();
			Host.RunFrames(3);
			Assert.False(tutorial.IsVisible);
		}

		[Fact]
		public void NotificationsAndEvents()
		{
			Dungeon dungeon = DungeonScene.Create(1);
			new GameObject("Gui").AddComponent<AgeManager>();
			MenusInGameTests.IgniteResolution();
			MainGameScreen screen = SingletonManager.Get<MainGameScreen>();
			ViewScene.Set(((GameObject)typeof(MainGameScreen).GetField("fidsLootFeedbackPfb", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen)).GetComponent<FIDSLootFeedbackPanel>(), "autoDestroyDelay", 2f);
			EventPanel events = SingletonManager.Get<EventPanel>();
			NotificationPanel notifications = SingletonManager.Get<NotificationPanel>();
			foreach (GuiPanel panel in new GuiPanel[] { events, notifications })
			{
				ViewScene.Set(panel, "minDisplayDuration", 1f);
				ViewScene.Set(panel, "maxDisplayDuration", 3f);
				panel.Show();
			}
			Room behind;
			Door door = DungeonScene.StartDoor(dungeon, out behind);
			float dust = dungeon.DustStock;

			door.Open(dungeon.StartRoom, true, true);
			Host.RunFrames(30);
			Assert.Equal("Monsters lurk in this room!", MenusInGameTests.Text(events, "messageLabel"));
			FIDSLootFeedbackPanel feedback = screen.GetComponentInChildren<FIDSLootFeedbackPanel>();
			Assert.Equal("+" + (dungeon.DustStock - dust), MenusInGameTests.Text(feedback, "amountLabel"));

			// A found item's notification leads to the inventory when clicked.
			ItemsTests.LoadItemData();
			ItemHero chest = new GameObject("Chest").AddComponent<ItemHero>();
			chest.ItemElements = new List<ItemHeroElement> { new ItemHeroElement(InventoryItem.BuildInventoryItem("Sword", "Rare", dungeon.GeneralInventory)) };
			chest.SendGatheringNotifications();
			Host.RunFrames(2);
			Assert.Equal("New item: #3366FF#Sword#REVERT#", MenusInGameTests.Text(notifications, "messageLabel"));
			MenuScene.Click(notifications, "OnNotifClick");
			Assert.Contains("SetGeneralInventoryPanel", ViewScene.Calls(Services.GetService<IGameControlService>()));
		}

		[Fact]
		public void DebugKeys()
		{
			Dungeon dungeon = DungeonScene.Create(1);
			// The real view and input services take the place of the scene's fakes.
			IDictionary services = (IDictionary)typeof(Services).GetField("services", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			services.Remove(typeof(IViewService));
			services.Remove(typeof(IInputService));
			MenusInGameTests.IgniteResolution();
			MenusInGameTests.Ignite<ViewManager>();
			InputManager input = MenusInGameTests.Ignite<InputManager>();
			DungeonScene.RunUntil(() => Services.GetService<IInputService>() == input);
			input.EdgeScrollingEnabled = false;
			Services.GetService<IViewService>().PostViewChange(typeof(GameView));
			typeof(Dungeon).GetMethod("SpawnMobs", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dungeon, new object[] { dungeon.StartRoom, 3, true, null, null });
			Host.RunFrames(2);
			Assert.NotEmpty(Mob.ActiveMobs);
			float[] stocks = { dungeon.FoodStock, dungeon.IndustryStock, dungeon.DustStock, dungeon.ScienceStock };

			Host.SetKey(KeyCode.G, true);
			Host.SetKey(KeyCode.F, true);
			Host.SetKey(KeyCode.X, true);
			Action<KeyCode> press = key =>
			{
				Host.SetKey(key, true);
				Host.RunFrame();
				Host.SetKey(key, false);
				Host.RunFrame();
			};
			press(KeyCode.F1);
			// Dust stops at the dungeon's maximum stock.
			Assert.Equal(new[] { stocks[0] + 1000f, stocks[1] + 1000f, Mathf.Min(stocks[2] + 1000f, dungeon.GetMaxDustStock()), stocks[3] + 1000f }, new[] { dungeon.FoodStock, dungeon.IndustryStock, dungeon.DustStock, dungeon.ScienceStock });
			press(KeyCode.F2);
			Assert.Empty(Mob.ActiveMobs);
			press(KeyCode.F3);
			Assert.All(Hero.ActiveRecruitedHeroes, hero => Assert.True(hero.HealthCpnt.IsInvincible));
			press(KeyCode.F4);
			Assert.All(Hero.ActiveRecruitedHeroes, hero => Assert.False(hero.HealthCpnt.IsInvincible));
			press(KeyCode.F5);
			Assert.Equal(2f, Time.timeScale);
			press(KeyCode.F6);
			press(KeyCode.F6);
			Assert.Equal(0.5f, Time.timeScale);
		}
	}
}
