/*
 * Drives the mouse in a started dungeon and checks what the game does with it. Aim turns a world
 * point into a screen point with the game camera and lets two frames pass. RightClick presses and
 * releases button 1 over two frames. The tests check a right click on an open room, on a closed
 * door and on the ground. They also check that hovering a door swaps the cursor texture, and that
 * Launch on the main menu posts the game state.
 */
using System.Reflection;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The mouse in a started dungeon: the engine's ray casts from the game camera reach what is under
	/// the cursor.
	/// </summary>
	public class CursorTests
	{
		private static void Aim(Vector3 position)
		{
			Host.MousePosition = Services.GetService<IGameCameraService>().WorldToScreenPoint(position);
			// Two frames pass so hover state follows the new position before the caller clicks or
			// asserts.
			Host.RunFrames(2);
		}

		private static void RightClick()
		{
			// Press and release each get their own frame, so the button reads down for one frame
			// and then up.
			Host.SetMouseButton(1, true);
			Host.RunFrame();
			Host.SetMouseButton(1, false);
			Host.RunFrame();
		}

		private static Texture2D CursorTexture()
		{
			// Reads the cursor's non-public static texture field by reflection, so tests can
			// compare the exact Texture2D instance last set.
			return (Texture2D)typeof(UnityEngine.Cursor).GetField("texture", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		[Fact]
		public void ARightClickOnAnOpenRoomMovesTheSelectedHeroThere()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			Room behind;
			// The start door is opened from the start room first, so the room behind is reachable
			// before the click.
			DungeonScene.StartDoor(dungeon, out behind).Open(dungeon.StartRoom, false, true);
			Host.RunFrame();
			Hero hero = Hero.SelectedHero;

			// A point of the room's floor clear of its slots.
			CursorTests.Aim(behind.CenterPosition + new Vector3(3f, 0f, -3f));
			CursorTests.RightClick();

			// Movement spans several frames, so the test waits until the selected hero's current
			// room is the one behind the door.
			DungeonScene.RunUntil(() => hero.MoverCpnt.CurrentRoom == behind);
		}

		[Fact]
		public void ARightClickOnAClosedDoorOfTheHeroesRoomOpensItAndTheTurnPasses()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			Room behind;
			Door door = DungeonScene.StartDoor(dungeon, out behind);
			// The turn is taken before the click, so the later check proves exactly one turn
			// passed.
			int turn = dungeon.Turn;

			CursorTests.Aim(door.transform.position);
			CursorTests.RightClick();

			DungeonScene.RunUntil(() => behind.IsVisible);
			Assert.Equal(turn + 1, dungeon.Turn);
		}

		[Fact]
		public void ARightClickOnTheGroundLeavesRoomPowerMode()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			IGameControlService control = Services.GetService<IGameControlService>();
			// Room power mode is switched on first, so the right click is what has to leave it.
			control.SetRoomPowerToggleMode(true);

			// The ground beside the rooms.
			CursorTests.Aim(dungeon.StartRoom.CenterPosition + new Vector3(30f, 0f, 30f));
			CursorTests.RightClick();

			// No frames run after RightClick's own, so the mode must already be off by then.
			Assert.False(control.RoomPowerMode);
		}

		[Fact]
		public void HoveringACursorTargetChangesTheCursorAndLeavingItRestoresIt()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			Room behind;
			Door door = DungeonScene.StartDoor(dungeon, out behind);
			Texture2D before = CursorTests.CursorTexture();

			CursorTests.Aim(door.transform.position);
			// The expected texture is the door target's private hoverCursorTexture, read by name.
			Assert.Same(GuiScene.Field<Texture2D>(door.GetComponent<DoorCursorTarget>(), "hoverCursorTexture"), CursorTests.CursorTexture());

			CursorTests.Aim(dungeon.StartRoom.CenterPosition + new Vector3(3f, 0f, -3f));
			// Aiming at the room floor leaves the door, and the cursor must show the very instance
			// captured before hovering.
			Assert.Same(before, CursorTests.CursorTexture());
		}

		[Fact]
		public void PressingLaunchOnTheMainMenusViewPostsRuntimeStateGame()
		{
			ViewScene.Boot();

			Host.PressGuiButton("Launch");
			Host.RunFrames(3);

			// Three frames after the press, the runtime's state machine must be in
			// RuntimeState_Game.
			Assert.IsType<RuntimeState_Game>(Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState);
		}
	}
}
