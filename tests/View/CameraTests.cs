using UnityEngine;
using Xunit;

namespace Tests
{
	public class CameraTests
	{
		[Fact]
		public void TheGameCameraMovesByKeysAndByDragAndStaysWithinItsBoundsAndEachResolutionOptionSetsItsSizeAndCameraRect()
		{
			Screen.SetResolution(1280, 720, false);
			GameObject root = ViewScene.Create(typeof(GameResolutionManager));
			GameResolutionManager resolutions = root.GetComponent<GameResolutionManager>();
			ViewScene.Set(resolutions, "gameWidth", 500);
			ViewScene.Set(resolutions, "gameHeight", 300);
			GameObject support = new GameObject("CameraSupport");
			support.transform.parent = root.transform;
			GameObject view = new GameObject("Camera");
			view.transform.parent = support.transform;
			Camera camera = view.AddComponent<Camera>();
			view.AddComponent<GameResolutionCamera>();
			GameCameraManager cameraManager = view.AddComponent<GameCameraManager>();
			foreach (string field in new[] { "controlsMoveSpeed", "focusMoveSpeed", "defaultScale", "zoomScale" })
			{
				ViewScene.Set(cameraManager, field, field == "focusMoveSpeed" ? 30f : 1f);
			}
			ViewScene.Set(cameraManager, "visibilityMaxXDelta", 5f);
			ViewScene.Set(cameraManager, "visibilityMaxZDelta", 5f);
			ViewScene.Set(cameraManager, "supportPositionUnit", new Vector3(0.01f, 0.01f, 0.01f));
			ViewScene.Fake<IGameEventService>();
			ViewScene.Set(ViewScene.Singleton<Dungeon>(), "containerScale", Vector3.one);
			CameraDragSupport drag = new GameObject("Drag").AddComponent<CameraDragSupport>();
			ViewScene.Start(root);

			cameraManager.MoveToward(Vector3.back);
			Host.RunFrame();
			Assert.True(support.transform.position.z < 0f);

			float x = support.transform.position.x;
			drag.SendMessage("OnLeftClickDown", new ClickDownInfo(null, Vector3.zero, 0, 1));
			Host.RunFrame();
			Host.MousePosition = new Vector3(10f, 0f, 0f);
			Host.RunFrames(2);
			Assert.True(support.transform.position.x > x);

			cameraManager.AssertVisibility(new Vector3(20f, 0f, 0f));
			Host.RunFrame();
			Assert.Equal(15f, support.transform.position.x, 1);

			resolutions.SetGameResolutionType(GameResolutionType.BestPixelPerfect);
			Assert.Equal(new[] { 1000, 600 }, new[] { resolutions.CurrentResolution.Width, resolutions.CurrentResolution.Height });
			CameraTests.AssertRect(0.109375f, 1f / 12f, 0.78125f, 600f / 720f, camera.rect);
			resolutions.SetGameResolutionType(GameResolutionType.BestStrechedSameRatio);
			Assert.Equal(new[] { 1200, 720 }, new[] { resolutions.CurrentResolution.Width, resolutions.CurrentResolution.Height });
			CameraTests.AssertRect(0.03125f, 0f, 0.9375f, 1f, camera.rect);
			resolutions.SetGameResolutionType(GameResolutionType.FullStreched);
			CameraTests.AssertRect(0f, 0f, 1f, 1f, camera.rect);
			Assert.Equal(new[] { 1280, 720 }, new[] { Screen.width, Screen.height });
		}

		private static void AssertRect(float x, float y, float width, float height, Rect rect)
		{
			Assert.Equal(new[] { x, y, width, height }, new[] { rect.x, rect.y, rect.width, rect.height }, (a, b) => System.Math.Abs(a - b) < 1e-4f);
		}
	}
}
