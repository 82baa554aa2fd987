using System.IO;
using System.Linq;
using System.Reflection;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.View;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void StartRunsTheApplicationIntoRuntimeStateOutGame()
		{
			ViewScene.Clear();
			GameObject application = Program.CreateBootScene();
			Host.RunFrames(300);

			Assert.All(application.GetComponentsInChildren<Manager>(), manager => Assert.True(manager.HasBeenIgnited, manager.GetType().Name));
			Cyrotor.Unity.Runtime.Runtime runtime = Services.GetService<IRuntimeService>().Runtime;
			Assert.Equal("Dungeons", runtime.RuntimeModules[0].Name.ToString());
			Assert.True(Databases.GetDatabase<GameConfig>().ContainsKey("Default"));
			Assert.IsType<RuntimeState_OutGame>(runtime.FiniteStateMachine.CurrentState);
			Cyrotor.Unity.View.View view = Services.GetService<IViewService>().CurrentView;
			Assert.IsType<OutGameView>(view);
			Assert.True(view.Focused);
			Assert.True(SingletonManager.Get<MainMenuScreen>().IsVisible && SingletonManager.Get<DisclaimerPanel>().IsVisible);
			Assert.NotNull(application.GetComponentInChildren<MainMenuPanel>());
		}

		[Fact]
		public void NewGameFromTheMainMenuThenSaveAndQuitAndContinueRestoresTheLevel()
		{
			ViewScene.Boot();
			MenuScene.Click(SingletonManager.Get<DisclaimerPanel>(), "OnAgreeButtonClick");
			MenuScene.Click(SingletonManager.Get<MainMenuPanel>(), "OnNewGameButtonClick");
			Assert.False(SingletonManager.Get<MainMenuPanel>().IsVisible);
			Assert.False(SingletonManager.Get<MainMenuCamera>().camera.enabled);
			Assert.False(SingletonManager.Get<MoviePanel>().IsVisible);
			Assert.False(Dungeon.LoadSavedGame);
			Dungeon dungeon = DungeonScene.Started();
			Assert.IsType<RuntimeState_Game>(Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState);
			Assert.IsType<GameView>(Services.GetService<IViewService>().CurrentView);
			Assert.All(Hero.ActiveRecruitedHeroes, hero => Assert.Same(dungeon.StartRoom, hero.MoverCpnt.CurrentRoom));

			// A level to keep: a door opened, a room powered with a module, a chest, dust spent.
			SingletonManager.Get<TutorialPanel>().Hide(true);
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

			MenuScene.Click(SingletonManager.Get<MainGameScreen>(), "OnMenuButtonClick");
			Assert.True(SingletonManager.Get<GameMenuPanel>().IsVisible);
			MenuScene.Click(SingletonManager.Get<GameMenuPanel>(), "OnSaveQuitButtonClick");
			MenuScene.Click(SingletonManager.Get<RequesterPanel>(), "OnYesButtonClicked");
			DungeonScene.RunUntil(() => SingletonManager.Get<MainMenuPanel>().IsVisible);
			Assert.IsType<RuntimeState_OutGame>(Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState);
			Assert.True(Dungeon.HasSaveFile());
			string path = (string)typeof(Dungeon).GetMethod("GetGameSaveFilePath", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			string entry = (string)typeof(Dungeon).GetField("saveFileName", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			using (Cyrotor.IO.Archive archive = Cyrotor.IO.Archive.Open(path, Cyrotor.IO.ArchiveMode.ReadOnly))
			{
				MemoryStream xml;
				Assert.True(archive.TryGet(entry, out xml));
				Assert.Contains("<GameSaveData", System.Text.Encoding.UTF8.GetString(xml.ToArray()));
			}

			MenuScene.Click(SingletonManager.Get<MainMenuPanel>(), "OnContinueButtonClick");
			Assert.True(Dungeon.LoadSavedGame);
			dungeon = DungeonScene.Started();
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
	}
}
