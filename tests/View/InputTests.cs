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
			DungeonScene.Create(1);
			((InputManager)Services.GetService<IInputService>()).EdgeScrollingEnabled = false;
			Cyrotor.Unity.Framework.Application.Registry.SetValue("Options/Controls/GamePause", "NoSuchKey P");
			Transform support = ((GameCameraManager)Services.GetService<IGameCameraService>()).transform.parent;
			Host.RunFrames(60);
			Vector3 before = support.position;

			// W is bound by default, P by the registry entry after the unknown name.
			Host.SetKey(KeyCode.W, true);
			Host.SetKey(KeyCode.P, true);
			Host.RunFrames(3);

			Assert.True(support.position.z < before.z);
			Assert.True(SingletonManager.Get<GamePausePanel>().IsVisible);
		}
	}
}
