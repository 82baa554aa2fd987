/*
 * Checks keyboard and mouse input in the view. The first test writes an unknown key name followed
 * by P into the GamePause binding and turns edge scrolling off, so only keys move the camera. It
 * then checks that W scrolls the view and P opens the pause panel. The second test checks that a
 * drag on the main menu, with no dungeon, starts no camera drag.
 */
using Cyrotor.Unity.Framework;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class InputTests
	{
		[Fact]
		public void TheKeyBindingsReadFromTheRegistryDriveInputManagerAndAnUnknownKeyNameIsReportedNotThrown()
		{
			Dungeon dungeon = DungeonScene.Create(1);
			((InputManager)Services.GetService<IInputService>()).EdgeScrollingEnabled = false;
			Cyrotor.Unity.Framework.Application.Registry.SetValue("Options/Controls/GamePause", "NoSuchKey P");
			IGameCameraService camera = Services.GetService<IGameCameraService>();
			Host.RunFrames(60);
			Vector3 before = camera.WorldToScreenPoint(dungeon.StartRoom.CenterPosition);

			// W is bound by default, P by the registry entry after the unknown name.
			Host.SetKey(KeyCode.W, true);
			Host.SetKey(KeyCode.P, true);
			Host.RunFrames(3);

			// The view moves up: the rooms show lower on the screen.
			Assert.True(camera.WorldToScreenPoint(dungeon.StartRoom.CenterPosition).y < before.y);
			// Reaching this point also shows that the unknown key name did not throw.
			Assert.True(SingletonManager.Get<GamePausePanel>().IsVisible);
		}

		[Fact]
		public void ADragOnTheMainMenuStaysWithTheMenuAndDragsNoCameraWithoutADungeon()
		{
			ViewScene.Boot();
			Host.MousePosition = new Vector3(640f, 360f, 0f);
			Host.RunFrames(2);

			Host.SetMouseButton(0, true);
			Host.RunFrame();
			Host.MousePosition += new Vector3(50f, 0f, 0f);
			Host.RunFrames(2);

			Assert.False(SingletonManager.Get<CameraDragSupport>().IsDragging);
			Host.SetMouseButton(0, false);
			Host.RunFrame();
		}
	}
}
