using Cyrotor.Unity.Gui;
using Cyrotor.Unity.View;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class CursorTests
	{
		/// <summary>
		/// The engine stand-in's ray casts hit nothing, so the test hands the hovered targets to the
		/// manager's own handlers.
		/// </summary>
		private class TestCursorManager : global::CursorManager
		{
			public void Enter(global::CursorTarget target) { this.OnCursorEnter(new Cyrotor.Unity.View.CursorTarget[] { target }); }

			public void Exit(global::CursorTarget target) { this.OnCursorExit(new Cyrotor.Unity.View.CursorTarget[] { target }); }

			public void Press(MouseButton button, global::CursorTarget target) { this.OnCursorDown(button, new Cyrotor.Unity.View.CursorTarget[] { target }); }

			public void Release(MouseButton button, global::CursorTarget target) { this.OnCursorUp(button, new Cyrotor.Unity.View.CursorTarget[] { target }); }
		}

		[Fact]
		public void HoveringACursorTargetChangesTheCursorAndLeavingRestoresItAndAClickReachesTheTarget()
		{
			GameObject root = ViewScene.Create(typeof(CameraManager), typeof(TestCursorManager));
			root.GetComponent<CameraManager>().DefaultCamera = root.AddComponent<Camera>();
			IGuiService gui = ViewScene.Fake<IGuiService>();
			IGameEventService gameEvents = ViewScene.Fake<IGameEventService>();
			GameObject door = new GameObject("Support");
			door.AddComponent<BoxCollider>();
			CamDragSupportCursorTarget target = door.AddComponent<CamDragSupportCursorTarget>();
			ViewScene.Set(target, "hoverCursorTexture", new Texture2D(4, 4));
			ViewScene.Start(root);
			TestCursorManager cursors = root.GetComponent<TestCursorManager>();
			Assert.IsType<DungeonCursor>(cursors.CurrentCursor);

			cursors.Enter(target);
			Assert.Equal(new[] { "ChangeCursor" }, ViewScene.Calls(gui));
			cursors.Exit(target);
			Assert.Equal(new[] { "ChangeCursor", "ChangeCursorToDefault" }, ViewScene.Calls(gui));

			MouseButton clicked = MouseButton.Middle;
			target.Click += (sender, e) => clicked = e.MouseButton;
			cursors.Press(MouseButton.Right, target);
			Assert.Contains("TriggerInGameClickDownEvent", ViewScene.Calls(gameEvents));
			cursors.Press(MouseButton.Left, target);
			cursors.Release(MouseButton.Left, target);
			Assert.Equal(MouseButton.Left, clicked);
		}
	}
}
