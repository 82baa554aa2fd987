using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ModulesFightTests
	{
		[Fact]
		public void AModuleBuiltDuringAFightGrowsWhileTheFightGoesOnFasterThanItsBuildDuration()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			Room room = ModulesTests.OpenRoom(dungeon);
			room.Power();
			Mob mob = ModulesTests.SpawnCrawler(dungeon, room);
			mob.HealthCpnt.IsInvincible = true;
			mob.GetComponent<AI>().IsActive = false;
			room.BuildModule("MajorModule_Generator");
			MajorModule generator = room.MajorModule;
			Assert.Equal(GameMode.Action, dungeon.CurrentGameMode);
			Assert.True(generator.IsBuilding);

			// Its build duration is 5 s.
			float start = Time.time;
			DungeonScene.RunUntil(() => !generator.IsBuilding);
			Assert.True(Time.time - start < 5f);
			Assert.Equal(GameMode.Action, dungeon.CurrentGameMode);
			Assert.True(generator.HealthCpnt.IsFullLive());
		}

		[Fact]
		public void OutsideAFightAHeroRepairsADamagedTurretWhichMendsOnlyThenAndAWoundedHeroHeals()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			Room room = ModulesTests.OpenRoom(dungeon);
			room.Power();
			room.BuildModule("MinorModule_Turret", room.CenterPosition, true, true, true);
			MinorModule turret = room.MinorModules.Single();
			turret.HealthCpnt.Hit(new AttackInfo(10f, turret.transform.position));
			float damaged = turret.HealthCpnt.GetHealth();
			Hero hero = Hero.ActiveRecruitedHeroes[0];
			hero.HealthCpnt.Hit(new AttackInfo(10f, hero.transform.position));
			DungeonScene.RunUntil(() => hero.HealthCpnt.IsFullLive());
			Assert.Equal(GameMode.Strategy, dungeon.CurrentGameMode);
			Assert.Equal(damaged, turret.HealthCpnt.GetHealth());

			hero.MoveToRoom(room, false, true);
			DungeonScene.RunUntil(() => turret.HealthCpnt.IsFullLive(), 1200);
		}

		[Fact]
		public void ATakenCrystalsModuleLeavesTheStartRoomItsSlotIsFreeAndTheAmbientLightPlaysTheCrystalPhase()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			ModulesTests.OpenRoom(dungeon);
			MajorModule crystal = dungeon.StartRoom.MajorModule;
			Hero hero = Hero.ActiveRecruitedHeroes[0];

			hero.MoveToCrystal(crystal);
			DungeonScene.RunUntil(() => hero.HasCrystal);
			DungeonScene.RunUntil(() => crystal == null);
			Assert.Null(dungeon.StartRoom.MajorModule);
			Assert.True(dungeon.StartRoom.CrystalModuleSlot.IsAvailable);
			Animation ambiantLight = (Animation)typeof(Dungeon).GetField("ambiantLightCrystalPhaseAnim", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dungeon);
			Assert.True(ambiantLight["CrystalPhase"].enabled);
		}

		[Fact]
		public void TheScoreCountsTheOpenedDoorsAndTheKilledMobs()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			Room room = ModulesTests.OpenRoom(dungeon);
			float doors = dungeon.GetScore();
			Assert.True(doors > 0f);

			Mob mob = ModulesTests.SpawnCrawler(dungeon, room);
			DungeonScene.RunUntil(() => mob.MoverCpnt.CurrentRoom != null);
			mob.HealthCpnt.Hit(new AttackInfo(mob.HealthCpnt.GetMaxHealth(), mob.transform.position));
			Assert.True(dungeon.GetScore() > doors);
		}
	}
}
