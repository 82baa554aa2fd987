/*
 * Exercises heroes in a freshly generated level: selection and switching, and walking between
 * rooms through a door. It also covers level-up, heal and dismiss against the food stock, and
 * recruiting free heroes directly or through the panel that opens when a recruited hero walks in.
 * The last test carries the crystal to a new exit slot until the game ends. Free heroes come from
 * the dungeon's non-public SpawnHero, called by reflection, and waits run frame by frame through
 * DungeonScene.RunUntil.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cyrotor;
using Cyrotor.Unity.Framework;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class HeroTests
	{
		/// <summary>
		/// A free hero in the room, as the room event "Hero" spawns him.
		/// </summary>
		internal static Hero SpawnFreeHero(Dungeon dungeon, Room room)
		{
			// Invokes the dungeon's non-public SpawnHero with the room and the event name "Hero".
			// If that method is renamed, GetMethod returns null and this line throws.
			typeof(Dungeon).GetMethod("SpawnHero", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dungeon, new object[] { room, (StaticString)"Hero" });
			// Single requires exactly one hero that is neither recruited nor dismissing, so a
			// second free hero left in the level makes this throw.
			return Object.FindObjectsOfType<Hero>().Single(hero => !hero.IsRecruited && !hero.IsDismissing);
		}

		[Fact]
		public void SelectingAHeroRaisesTheSelectionEventAndSwitchHeroCyclesThroughTheRecruitedHeroes()
		{
			DungeonScene.Create(7);
			List<Hero> selected = new List<Hero>();
			Services.GetService<IGameEventService>().OnHeroSelectionChanged += hero => selected.Add(hero);
			Hero first = Hero.ActiveRecruitedHeroes[0], second = Hero.ActiveRecruitedHeroes[1];

			// Select raises the event once; then each SwitchHero(1) moves to the next recruited
			// hero and wraps, giving second, first, second.
			second.Select(false);
			Hero.SwitchHero(1);
			Hero.SwitchHero(1);

			Assert.Equal(new[] { second, first, second }, selected);
			Assert.Same(second, Hero.SelectedHero);
		}

		[Fact]
		public void MovingAHeroToAnOpenRoomWalksThePathThroughTheDoorAndEntersItButAClosedDoorKeepsHimInHisRoom()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			Room behind;
			Door door = DungeonScene.StartDoor(dungeon, out behind);
			Vector3 doorway = door.transform.position;
			Hero hero = Hero.ActiveRecruitedHeroes[0];

			// The door is still closed, so the move ends without the hero leaving the start room.
			hero.MoveToRoom(behind, false, true);
			DungeonScene.RunUntil(() => !hero.MoverCpnt.IsMoving);
			Assert.Same(dungeon.StartRoom, hero.MoverCpnt.CurrentRoom);

			// One frame after opening lets the door take effect before the hero is sent again.
			door.Open(dungeon.StartRoom, false, true);
			Host.RunFrame();
			hero.MoveToRoom(behind, true, true);
			float closest = float.MaxValue;
			// A distance is never negative, so the first term is always true and only records the
			// hero's closest approach to the doorway on each frame.
			DungeonScene.RunUntil(() => (closest = Mathf.Min(closest, Vector3.Distance(hero.transform.position, doorway))) >= 0f && hero.MoverCpnt.CurrentRoom == behind);
			// Coming within 1.5 units of the door shows the path went through the doorway.
			Assert.True(closest < 1.5f);
			Assert.Equal(1, behind.RecruitedHeroCount);
			Assert.Equal(1, dungeon.StartRoom.RecruitedHeroCount);
		}

		[Fact]
		public void LevelUpAndHealCostFoodAndChangeTheHeroAndAreRefusedWithoutTheFoodDismissingRemovesHim()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			Hero hero = Hero.ActiveRecruitedHeroes[0];
			int levelUps = 0;
			hero.OnLevelUp += () => levelUps++;
			float food = dungeon.FoodStock, maxHealth = hero.HealthCpnt.GetMaxHealth();

			// The first level-up costs 5 food and adds 10 to max health.
			hero.LevelUp(true, true);
			Assert.Equal(2, hero.Level);
			Assert.Equal(maxHealth + 10f, hero.HealthCpnt.GetMaxHealth());
			Assert.Equal(food - 5f, dungeon.FoodStock);
			hero.HealthCpnt.AddHealth(-30f);
			float health = hero.HealthCpnt.GetHealth();
			// After losing 30 health, Heal restores 20 for 2 food, so the total spent reaches 7.
			hero.Heal();
			Assert.Equal(health + 20f, hero.HealthCpnt.GetHealth());
			Assert.Equal(food - 7f, dungeon.FoodStock);
			// This second level-up is expected to be refused: the level stays 2, OnLevelUp has
			// fired once and the food is unchanged.
			hero.LevelUp(true, true);
			Assert.Equal(2, hero.Level);
			Assert.Equal(1, levelUps);
			Assert.Equal(food - 7f, dungeon.FoodStock);

			// Dismiss removes the hero from the active recruited list at once, leaving one of the
			// two first heroes.
			hero.Dismiss();
			Assert.DoesNotContain(hero, Hero.ActiveRecruitedHeroes);
			Assert.Single(Hero.ActiveRecruitedHeroes);
		}

		[Fact]
		public void ARefusedLevelUpShowsItsTextNotItsKey()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			// Consuming the whole stock leaves no food, so the level-up below is refused with a
			// notification; messageLabel is read by its field name.
			dungeon.ConsumeFood(dungeon.FoodStock);
			AgePrimitiveLabel message = GuiScene.Field<AgePrimitiveLabel>(SingletonManager.Get<NotificationPanel>(), "messageLabel");

			Hero.ActiveRecruitedHeroes[0].LevelUp(true, true);
			DungeonScene.RunUntil(() => !string.IsNullOrEmpty(message.Text));

			// The label must hold the localized sentence, not its key.
			Assert.Equal("Not enough food to level up this hero.", message.Text);
		}

		[Fact]
		public void RecruitingAFreeHeroCostsFoodAndAddsHimUpToTheMaximum()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			Hero free = SpawnFreeHero(dungeon, dungeon.StartRoom);
			float food = dungeon.FoodStock;

			free.Recruit(false);
			Assert.True(free.IsRecruited);
			Assert.Equal(3, Hero.ActiveRecruitedHeroes.Count);
			Assert.Equal(food - free.Config.RecruitmentFoodCost, dungeon.FoodStock);

			// Adds 10 food so that the next recruit is refused by the three-hero limit, not by the
			// stock.
			dungeon.AddFood(10f, false);
			food = dungeon.FoodStock;
			Hero another = SpawnFreeHero(dungeon, dungeon.StartRoom);
			another.Recruit(false);
			Assert.False(another.IsRecruited);
			Assert.Equal(3, Hero.ActiveRecruitedHeroes.Count);
			Assert.Equal(food, dungeon.FoodStock);
		}

		[Fact]
		public void AFreeHeroOffersHimselfWhenARecruitedHeroWalksInAndRecruitIsRefusedWithoutTheFood()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			Room behind;
			// Opens the door to the room where the free hero is spawned; one frame lets that room
			// open first.
			DungeonScene.StartDoor(dungeon, out behind).Open(dungeon.StartRoom, false, true);
			Host.RunFrame();
			Hero free = SpawnFreeHero(dungeon, behind);
			float cost = free.Config.RecruitmentFoodCost;
			// Adding cost - 1 - stock leaves exactly cost - 1; for example, with a cost of 10 and
			// a stock of 25 it adds -16, leaving 9.
			dungeon.AddFood(cost - 1f - dungeon.FoodStock, false);
			HeroRecruitmentPanel panel = SingletonManager.Get<HeroRecruitmentPanel>();
			DialogPanel dialog = SingletonManager.Get<DialogPanel>();
			// Five frames with no recruited hero in that room must not show the panel.
			Host.RunFrames(5);
			Assert.False(panel.IsVisible);

			Hero.ActiveRecruitedHeroes[0].MoveToRoom(behind, true, true);
			DungeonScene.RunUntil(() => panel.IsVisible && dialog.IsVisible);
			Assert.Equal(cost.ToString(), GuiScene.Field<AgePrimitiveLabel>(panel, "foodCostLabel").Text);
			Assert.Contains(AgeLocalizer.Instance.LocalizeString(free.Config.IntroDialogs[0].Text), GuiScene.Field<AgePrimitiveLabel>(dialog, "textLabel").Text);
			// Recruiting one food short fails with the resource error notification and closes both
			// the panel and the dialog.
			MenuScene.Click(panel, "OnRecruitButtonClick");
			Assert.True(ModulesTests.Notified("%Error_HeroRecruitFailResources"));
			Assert.False(free.IsRecruited);
			Assert.False(panel.IsVisible || dialog.IsVisible);

			// One more food makes the stock exactly the cost, so after a second hero reopens the
			// panel, recruiting spends the stock to zero.
			dungeon.AddFood(1f, false);
			Hero.ActiveRecruitedHeroes[1].MoveToRoom(behind, true, true);
			DungeonScene.RunUntil(() => panel.IsVisible);
			MenuScene.Click(panel, "OnRecruitButtonClick");
			Assert.True(free.IsRecruited);
			Assert.Contains(free, Hero.ActiveRecruitedHeroes);
			Assert.Equal(0f, dungeon.FoodStock);
		}

		[Fact]
		public void CarryingTheCrystalStartsTheCrystalPhaseAndPluggingItIntoTheExitWinsTheLevel()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			Room behind;
			DungeonScene.StartDoor(dungeon, out behind).Open(dungeon.StartRoom, false, true);
			Hero hero = Hero.ActiveRecruitedHeroes[0];

			// Picking up the crystal must switch the level to the unplugged state, turn on the
			// low-light object in the open room and bring mobs.
			hero.MoveToCrystal(dungeon.StartRoom.MajorModule);
			DungeonScene.RunUntil(() => hero.HasCrystal);
			Host.RunFrame();
			Assert.Equal(CrystalState.Unplugged, dungeon.CurrentCrystalState);
			Assert.True(behind.GetComponentsInChildren<LowLight>(true)[0].gameObject.activeSelf);
			Assert.NotEmpty(Mob.ActiveMobs);

			// Gives the far room a crystal slot; plugging the crystal there ends the game, leaves
			// the hero empty-handed and makes that room's major module the crystal.
			behind.AddCrystalSlot(true);
			hero.MoveToCrystalSlot(behind.CrystalModuleSlot);
			DungeonScene.RunUntil(() => dungeon.IsGameOver, 1200);
			Assert.False(hero.HasCrystal);
			Assert.True(behind.MajorModule.IsCrystal);
		}
	}
}
