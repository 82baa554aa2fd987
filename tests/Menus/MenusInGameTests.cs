/*
 * In-game menu tests for the tutorial, event and notification panels, debug keys, hero entries,
 * hero stats and equipping from the inventory. Each test creates a dungeon, usually hides the
 * tutorial so it does not cover other panels, and then drives panels through MenuScene.Click or
 * simulated keys. Assertions then read panel labels, hero state or time scale after the resulting
 * frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
			// Reads the Text of the panel's named label.
			return GuiScene.Field<AgePrimitiveLabel>(panel, label).Text;
		}

		[Fact]
		public void TutorialIsShownOnceOnAFirstGame()
		{
			Dungeon dungeon = DungeonScene.Create(1);
			TutorialPanel tutorial = SingletonManager.Get<TutorialPanel>();
			Host.RunFrames(3);
			Assert.True(tutorial.IsVisible);
			// Showing the tutorial records a registry flag. The second start below finds the flag
			// set and does not show the tutorial again.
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
			MainGameScreen screen = SingletonManager.Get<MainGameScreen>();
			// The delay is set on the prefab before any feedback is created from it.
			Scene.Set(((GameObject)typeof(MainGameScreen).GetField("fidsLootFeedbackPfb", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen)).GetComponent<FIDSLootFeedbackPanel>(), "autoDestroyDelay", 2f);
			EventPanel events = SingletonManager.Get<EventPanel>();
			NotificationPanel notifications = SingletonManager.Get<NotificationPanel>();
			Assert.True(events.IsVisible && notifications.IsVisible);
			Room behind;
			Door door = DungeonScene.StartDoor(dungeon, out behind);
			float dust = dungeon.DustStock;

			door.Open(dungeon.StartRoom, true, true);
			Host.RunFrames(30);
			Assert.Equal("Monsters lurk in this room!", MenusInGameTests.Text(events, "messageLabel"));
			FIDSLootFeedbackPanel feedback = screen.GetComponentInChildren<FIDSLootFeedbackPanel>();
			// The feedback shows "+" followed by the dust gained by opening the door.
			Assert.Equal("+" + (dungeon.DustStock - dust), MenusInGameTests.Text(feedback, "amountLabel"));

			// A found item's notification leads to the inventory when clicked.
			ItemsTests.LoadItemData();
			// A bare chest holding one item is enough to send the gathering notification.
			ItemHero chest = new GameObject("Chest").AddComponent<ItemHero>();
			chest.ItemElements = new List<ItemHeroElement> { new ItemHeroElement(InventoryItem.BuildInventoryItem("Sword", "Rare", dungeon.GeneralInventory)) };
			chest.SendGatheringNotifications();
			Host.RunFrames(2);
			// The item name is wrapped in color markers in the label text.
			Assert.Equal("New item: #3366FF#Sword#REVERT#", MenusInGameTests.Text(notifications, "messageLabel"));
			MenuScene.Click(notifications, "OnNotifClick");
			Assert.True(screen.GeneralInventoryPanel.IsVisible);
		}

		[Fact]
		public void DebugKeys()
		{
			Dungeon dungeon = DungeonScene.Create(1);
			((InputManager)Services.GetService<IInputService>()).EdgeScrollingEnabled = false;
			typeof(Dungeon).GetMethod("SpawnMobs", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dungeon, new object[] { dungeon.StartRoom, 3, true, null, null });
			Host.RunFrames(2);
			Assert.NotEmpty(Mob.ActiveMobs);
			float[] stocks = { dungeon.FoodStock, dungeon.IndustryStock, dungeon.DustStock, dungeon.ScienceStock };

			// G, F and X stay held while each F key is pressed.
			Host.SetKey(KeyCode.G, true);
			Host.SetKey(KeyCode.F, true);
			Host.SetKey(KeyCode.X, true);
			// Each press holds the key for one frame and releases it for one frame, so it
			// registers once.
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
			// Two F6 presses take the timeScale from 2 to 0.5.
			press(KeyCode.F6);
			Assert.Equal(0.5f, Time.timeScale);
		}

		[Fact]
		public void EachHerosEntrySelectsHimAndItsHeroesButtonOpensHisStatsFromWhichTheLastHeroIsDismissed()
		{
			DungeonScene.Create(1);
			SingletonManager.Get<TutorialPanel>().Hide(true);
			HeroStatsPanel stats = SingletonManager.Get<HeroStatsPanel>();
			// Only entries bound to a hero are kept. Two heroes start the dungeon.
			HeroPanel[] entries = UnityEngine.Object.FindObjectsOfType<HeroPanel>().Where(entry => entry.Hero != null).ToArray();
			Assert.Equal(2, entries.Length);
			// Clicking in reverse order shows that each click changes the selection rather than
			// keeping the first one.
			foreach (HeroPanel entry in entries.Reverse())
			{
				MenuScene.Click(entry, "OnClick");
				Assert.Same(entry.Hero, Hero.SelectedHero);
			}

			// The first hero goes; the last, dismissed from the stats that his entry opens, leaves the dungeon.
			entries[1].Hero.Dismiss();
			Host.RunFrames(3);
			Hero last = entries[0].Hero;
			MenuScene.Click(entries[0], "OnHeroesButtonClick");
			Assert.True(stats.IsVisible);
			MenuScene.Click(stats, "OnDismissButtonClick");
			// Dismissing goes through a yes/no requester, so both clicks are needed.
			MenuScene.Click(SingletonManager.Get<RequesterPanel>(), "OnYesButtonClicked");
			Assert.False(stats.IsVisible);
			Assert.Empty(Hero.ActiveRecruitedHeroes);
			// Waits until the last hero's object is destroyed.
			DungeonScene.RunUntil(() => last == null);
		}

		[Fact]
		public void ARecruitedHerosEntryTakesARowOfItsOwnThatSelectsHim()
		{
			Dungeon dungeon = DungeonScene.Create(1);
			SingletonManager.Get<TutorialPanel>().Hide(true);
			HeroTests.SpawnFreeHero(dungeon, dungeon.StartRoom).Recruit(false);
			Host.RunFrames(3);

			HeroPanel[] entries = UnityEngine.Object.FindObjectsOfType<HeroPanel>().Where(entry => entry.Hero != null).ToArray();
			Assert.Equal(3, entries.Length);
			// Three distinct y positions mean every entry has its own row.
			Assert.Equal(3, entries.Select(entry => { Rect position; entry.GetComponent<AgeTransform>().ComputeGlobalPosition(out position); return position.y; }).Distinct().Count());
			foreach (HeroPanel entry in entries)
			{
				MenuScene.Click(entry, "OnClick");
				Assert.Same(entry.Hero, Hero.SelectedHero);
			}
		}

		[Fact]
		public void TheLastHeroKilledWithHisStatsOpenDropsHisGearAndLeavesTheDungeon()
		{
			Dungeon dungeon = DungeonScene.Create(1);
			SingletonManager.Get<TutorialPanel>().Hide(true);
			// Dismissing one of the two starting heroes leaves a single last hero.
			Hero.ActiveRecruitedHeroes[1].Dismiss();
			Host.RunFrames(3);
			Hero last = Hero.ActiveRecruitedHeroes[0];
			InventoryItem sword = dungeon.GeneralInventory.AvailableItems.First();
			last.EquipmentSlots.First(slot => slot.CanEquipItem(sword)).EquipItem(sword, dungeon.GeneralInventory);
			MenuScene.Click(UnityEngine.Object.FindObjectsOfType<HeroPanel>().Single(entry => entry.Hero == last), "OnHeroesButtonClick");
			Assert.True(SingletonManager.Get<HeroStatsPanel>().IsVisible);

			// 1000 damage kills him. The stats close, the room loses him, and his gear drops as
			// one chest.
			last.HealthCpnt.Hit(new AttackInfo(1000f, last.transform.position));
			Assert.False(SingletonManager.Get<HeroStatsPanel>().IsVisible);
			Assert.Equal(0, dungeon.StartRoom.RecruitedHeroCount);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<ItemHero>());
			DungeonScene.RunUntil(() => last == null);
		}

		[Fact]
		public void AnInventoryItemIsEquippedByADoubleClickOrBySelectingItAndClickingTheSlotAndTakenOffByTheUnequipButton()
		{
			DungeonScene.Create(1);
			SingletonManager.Get<TutorialPanel>().Hide(true);
			MenuScene.Click(GuiScene.Field<HeroGroupPanel>(SingletonManager.Get<MainGameScreen>(), "heroGroupPanel"), "OnHeroesButtonClick");
			// At the start the inventory holds only the sword, so exactly one row has an item.
			InventoryItemPanel row = SingletonManager.Get<MainGameScreen>().GeneralInventoryPanel.transform.parent.GetComponentsInChildren<InventoryItemPanel>().Single(item => item.CurrentItem != null);
			InventoryItem sword = row.CurrentItem;
			EquipmentSlotPanel weapon = SingletonManager.Get<HeroStatsPanel>().GetComponentsInChildren<EquipmentSlotPanel>().Single(slot => slot.CurrentEquipmentSlot.CanEquipItem(sword));

			// Two clicks with only Click's own frames between them act as a double click and equip
			// the sword.
			MenuScene.Click(row, "OnItemButtonClick");
			MenuScene.Click(row, "OnItemButtonClick");
			Assert.Same(sword, weapon.CurrentEquipmentSlot.EquippedItem);
			MenuScene.Click(weapon, "OnUnequipButtonClick");
			Assert.Null(weapon.CurrentEquipmentSlot.EquippedItem);
			Assert.Same(SingletonManager.Get<Dungeon>().GeneralInventory, sword.CurrentInventory);

			// A single click only selects the row. Clicking the slot afterwards equips the
			// selected item.
			MenuScene.Click(row, "OnItemButtonClick");
			Assert.Same(row, InventoryListPanel.SelectedItem);
			MenuScene.Click(weapon, "OnSlotButtonClick");
			Assert.Same(sword, weapon.CurrentEquipmentSlot.EquippedItem);
		}
	}
}
