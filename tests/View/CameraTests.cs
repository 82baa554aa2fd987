using System.Linq;
using Cyrotor.Unity.Framework;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class CameraTests
	{
		[Fact]
		public void ADraggedGroundStaysUnderTheCursorAndTheCameraKeepsAPointInViewAndEachResolutionOptionSetsItsSizeAndCameraRect()
		{
			// A native screen larger than the game, of another ratio.
			Screen.SetResolution(1600, 1000, false);
			Dungeon dungeon = DungeonScene.Create(1);
			GameResolutionManager resolutions = (GameResolutionManager)Services.GetService<IGameResolutionService>();
			GameCameraManager cameraManager = (GameCameraManager)Services.GetService<IGameCameraService>();
			Camera camera = cameraManager.camera;
			Transform support = cameraManager.transform.parent;
			// The camera has come to rest on the start room.
			Host.RunFrames(60);

			// The ground beside the rooms, dragged with the mouse: once the drag has started, it stays
			// under the cursor (the game's screen lies in the middle of the native one).
			Vector3 ground = dungeon.StartRoom.CenterPosition + new Vector3(30f, 0f, 30f);
			Vector3 margin = new Vector3((Screen.width - resolutions.CurrentResolution.Width) / 2f, (Screen.height - resolutions.CurrentResolution.Height) / 2f, 0f);
			Host.MousePosition = cameraManager.WorldToScreenPoint(ground) + margin;
			Host.RunFrames(2);
			Host.SetMouseButton(0, true);
			Host.RunFrame();
			Host.MousePosition += new Vector3(-10f, 0f, 0f);
			Host.RunFrame();
			Vector3 offset = cameraManager.WorldToScreenPoint(ground) + margin - Host.MousePosition;
			for (int step = 0; step < 5; step++)
			{
				Host.MousePosition += new Vector3(-10f, -6f, 0f);
				Host.RunFrame();
			}
			Host.SetMouseButton(0, false);
			Host.RunFrames(2);
			Assert.True((cameraManager.WorldToScreenPoint(ground) + margin - Host.MousePosition - offset).magnitude < 1f);

			// A point 30 past the support brings it within the visibility limit (20) of the point.
			Host.RunFrames(60);
			float x = support.position.x;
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

		[Fact]
		public void ALeftClickOnAnOffscreenMarkerBringsTheCameraToWhatItTracks()
		{
			Dungeon dungeon = DungeonScene.Create(1);
			IGameCameraService camera = Services.GetService<IGameCameraService>();
			Transform crystal = Object.FindObjectsOfType<MajorModule>().First(module => module.IsCrystal).transform;
			OffscreenMarker marker = dungeon.DisplayOffscreenMarker(crystal);
			camera.MoveTo(crystal.position + new Vector3(300f, 0f, 0f));
			Host.RunFrames(60);

			// The marker stands at the screen's edge, toward the crystal.
			Host.MousePosition = camera.WorldToScreenPoint(marker.transform.position);
			Host.RunFrames(2);
			Host.SetMouseButton(0, true);
			Host.RunFrame();
			Host.SetMouseButton(0, false);

			DungeonScene.RunUntil(() => (camera.GetCamSupportPosition() - crystal.position).magnitude < 1f);
		}

		private static void AssertRect(float x, float y, float width, float height, Rect rect)
		{
			Assert.Equal(new[] { x, y, width, height }, new[] { rect.x, rect.y, rect.width, rect.height }, (a, b) => System.Math.Abs(a - b) < 1e-4f);
		}
	}
}
