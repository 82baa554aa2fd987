using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor.Unity.Framework;

/// <summary>
/// A closed door between two neighbouring rooms. Its collider blocks the pathfinding grid until it is
/// opened; opening it from one room opens the other one and plays a turn. An opened door is destroyed.
/// </summary>
public class Door : UniqueIDMonoBehaviour
{
	private static List<DoorOpeningData> openedDoorIDsHistory = new List<DoorOpeningData>();

	[SerializeField] private float openingDuration;

	private Dungeon dungeon;
	private bool isOpen;

	/// <summary>
	/// Doors in the order they were opened, replayed when a saved game is loaded.
	/// </summary>
	public static List<DoorOpeningData> OpenedDoorIDsHistory
	{
		get { return openedDoorIDsHistory; }
	}

	public Room Room1 { get; private set; }
	public Room Room2 { get; private set; }
	public float RoomAngle { get; set; }
	public bool IsOpening { get; private set; }

	public void Init(Room roomA, Room roomB, Vector3 doorDir, DoorStep doorStep)
	{
		this.dungeon = SingletonManager.Get<Dungeon>();
		this.RequestUniqueID();

		this.Room1 = roomA;
		this.Room2 = roomB;

		roomA.AddDoor(this);
		roomB.AddDoor(this);
	}

	public void Show()
	{
		this.gameObject.SetActive(true);
	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Opens the room on the other side of openingRoom. A played turn increments the turn, earns the
	/// income and triggers the new room's events; a restored opening (save loading) only opens the room.
	/// An open door, or one already opening, does nothing.
	/// </summary>
	public void Open(Room openingRoom, bool playTurn, bool instant)
	{
		if (this.isOpen || this.IsOpening)
		{
			return;
		}

		DoorOpeningData openingData = new DoorOpeningData();
		openingData.DoorID = this.UniqueID;
		openingData.OpeningRoomID = openingRoom.UniqueID;
		Door.OpenedDoorIDsHistory.Add(openingData);
		this.dungeon.Statistics.IncrementStat(DungeonStatistics.Stat_OpenedDoorCount, 1f);

		Room openedRoom = openingRoom == this.Room1 ? this.Room2 : this.Room1;
		if (instant)
		{
			this.DoOpen(openedRoom, playTurn);
		}
		else
		{
			this.StartCoroutine(this.OpenAfterDelay(openedRoom, playTurn));
		}
	}

	private IEnumerator OpenAfterDelay(Room openedRoom, bool playTurn)
	{
		this.IsOpening = true;
		this.dungeon.OpeningDoorCount++;
		this.dungeon.UpdateGameMode();

		yield return new WaitForSeconds(this.openingDuration);

		this.dungeon.OpeningDoorCount--;
		this.IsOpening = false;
		this.DoOpen(openedRoom, playTurn);
		this.dungeon.UpdateGameMode();
	}

	private void DoOpen(Room openedRoom, bool playTurn)
	{
		this.isOpen = true;

		// The door stops blocking the way: the grid under it is evaluated again without it.
		this.collider.enabled = false;
		AstarPath.active.UpdateGraphs(this.collider.bounds);

		openedRoom.Open();
		openedRoom.InitAgents();

		if (playTurn)
		{
			this.dungeon.IncrementTurn();
			this.dungeon.StartCoroutine(this.dungeon.ApplyFIDSIncome());
			this.dungeon.IncrementCrystalPhaseTurn();
			this.dungeon.StartCoroutine(this.dungeon.TriggerEvents(openedRoom));
		}

		// Gone at once, so a room powered in the same frame (a save's restore) finds the way open.
		DestroyImmediate(this.gameObject);
	}

	private void OnRightClickDown(ClickDownInfo clickInfo)
	{
		if (Hero.SelectedHero != null && !Hero.SelectedHero.HasCrystal)
		{
			Hero.SelectedHero.MoveToDoor(this);
			Services.GetService<IInputService>().StopClickEventPropagation();
		}
	}
}
