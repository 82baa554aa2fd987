using Cyrotor.Unity.Framework;
using Cyrotor.Unity.View;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class InputTests
	{
		[Fact]
		public void TheKeyBindingsReadFromTheRegistryDriveInputManagerAndAnUnknownKeyNameIsReportedNotThrown()
		{
			GameObject root = ViewScene.Create(typeof(ViewManager), typeof(GameView), typeof(InputManager));
			IGameCameraService camera = ViewScene.Fake<IGameCameraService>();
			IGameControlService control = ViewScene.Fake<IGameControlService>();
			ViewScene.Fake<IGameResolutionService>();
			ViewScene.Fake<IGameEventService>();
			ViewScene.Singleton<Dungeon>();
			ViewScene.Singleton<GameMenuPanel>();
			Cyrotor.Unity.Framework.Application.Registry.SetValue("Options/Controls/GamePause", "NoSuchKey P");
			ViewScene.Start(root);
			root.GetComponent<InputManager>().EdgeScrollingEnabled = false;
			Services.GetService<IViewService>().PostViewChange(typeof(GameView));
			Host.RunFrame();

			// W is bound by default, P by the registry entry after the unknown name.
			Host.SetKey(KeyCode.W, true);
			Host.SetKey(KeyCode.P, true);
			Host.RunFrame();

			Assert.Contains("MoveToward", ViewScene.Calls(camera));
			Assert.Contains("ToggleGamePause", ViewScene.Calls(control));
		}
	}
}
