using Cyrotor.Unity.Framework;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class CameraTests
	{
		[Fact]
		public void TheGameCameraMovesByKeysAndByDragAndStaysWithinItsBoundsAndEachResolutionOptionSetsItsSizeAndCameraRect()
		{
			// A native screen larger than the game, of another ratio.
			Screen.SetResolution(1600, 1000, false);
			DungeonScene.Create(1);
			GameResolutionManager resolutions = (GameResolutionManager)Services.GetService<IGameResolutionService>();
			GameCameraManager cameraManager = (GameCameraManager)Services.GetService<IGameCameraService>();
			Camera camera = cameraManager.camera;
			Transform support = cameraManager.transform.parent;
			CameraDragSupport drag = SingletonManager.Get<CameraDragSupport>();
			// The camera has come to rest on the start room.
			Host.RunFrames(60);
			Vector3 start = support.position;

			cameraManager.MoveToward(Vector3.back);
			Host.RunFrame();
			Assert.True(support.position.z < start.z);

			float x = support.position.x;
			drag.SendMessage("OnLeftClickDown", new ClickDownInfo(null, Vector3.zero, 0, 1));
			Host.RunFrame();
			Host.MousePosition = new Vector3(10f, 0f, 0f);
			Host.RunFrame();
			Host.MousePosition = new Vector3(20f, 0f, 0f);
			Host.RunFrames(2);
			Assert.True(support.position.x > x);
			drag.SendMessage("OnLeftClickUp", new ClickUpInfo(new ClickDownInfo(null, Vector3.zero, 0, 1), true));

			// A point 30 past the support brings it within the visibility limit (20) of the point.
			Host.RunFrames(60);
			x = support.position.x;
			cameraManager.AssertVisibility(support.position + new Vector3(30f, 0f, 0f));
			DungeonScene.RunUntil(() => Mathf.Abs(support.position.x - (x + 10f)) < 0.05f);

			resolutions.SetGameResolutionType(GameResolutionType.BestPixelPerfect);
			Assert.Equal(new[] { 1280, 720 }, new[] { resolutions.CurrentResolution.Width, resolutions.CurrentResolution.Height });
			CameraTests.AssertRect(0.1f, 0.14f, 0.8f, 0.72f, camera.rect);
			resolutions.SetGameResolutionType(GameResolutionType.BestStrechedSameRatio);
			Assert.Equal(new[] { 1600, 900 }, new[] { resolutions.CurrentResolution.Width, resolutions.CurrentResolution.Height });
			CameraTests.AssertRect(0f, 0.05f, 1f, 0.9f, camera.rect);
			resolutions.SetGameResolutionType(GameResolutionType.FullStreched);
			CameraTests.AssertRect(0f, 0f, 1f, 1f, camera.rect);
			Assert.Equal(new[] { 1600, 1000 }, new[] { Screen.width, Screen.height });
			Screen.SetResolution(1280, 720, false);
		}

		private static void AssertRect(float x, float y, float width, float height, Rect rect)
		{
			Assert.Equal(new[] { x, y, width, height }, new[] { rect.x, rect.y, rect.width, rect.height }, (a, b) => System.Math.Abs(a - b) < 1e-4f);
		}
	}
}
