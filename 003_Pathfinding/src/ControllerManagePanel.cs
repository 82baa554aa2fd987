/*
 * Shows the power controls and the major module group for the selected room. It refreshes on room
 * selection, on changes to the selected room and on the dungeon's OnDungeonFIDSChanged event.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using System.Collections;
using UnityEngine;

public class ControllerManagePanel : SingletonGuiPanel
{
	[SerializeField]
	private AgeModifierLabelSwitch powerLabelSwitch;

	[SerializeField]
	private AgeTransform powerToggleGroup;

	[SerializeField]
	private AgeTransform powerGroup;

	[SerializeField]
	private AgePrimitiveLabel powerCostLabel;

	[SerializeField]
	private AgeTransform majorModuleGroup;

	private Room room;

	/// <summary>
	/// The label on the same object as powerLabelSwitch, fetched in Awake.
	/// </summary>
	private AgePrimitiveLabel powerLabel;

	/// <summary>
	/// Does nothing when no room is selected. The power toggle group shows only for an initialized
	/// room of non-zero depth that has a powering room. An unpowered room shows its dust cost,
	/// tinted red when the dungeon can't afford it. The major module group shows only when depth is
	/// above 0 and the major module exists and is not still building.
	/// </summary>
	public override void RefreshContent()
	{
		base.RefreshContent();
		Dungeon dungeon = SingletonManager.Get<Dungeon>(true);
		if (Room.SelectedRoom == null)
		{
			return;
		}
		if (Room.SelectedRoom.Depth == 0)
		{
			this.powerToggleGroup.Visible = false;
		}
		else if (!Room.SelectedRoom.IsInitialized)
		{
			this.powerToggleGroup.Visible = false;
		}
		else if (Room.SelectedRoom.GetPoweringRoom(null) == null)
		{
			this.powerToggleGroup.Visible = false;
		}
		else
		{
			this.powerToggleGroup.Visible = true;
		}
		if (Room.SelectedRoom.IsPowered)
		{
			this.powerLabel.Text = this.powerLabelSwitch.OnText;
			this.powerGroup.Visible = false;
		}
		else
		{
			this.powerLabel.Text = this.powerLabelSwitch.NormalText;
			this.powerGroup.Visible = true;
			this.powerCostLabel.Text = dungeon.GetRoomPowerDustCost().ToString();
			if (!dungeon.CanAffordRoomPowering())
			{
				this.powerCostLabel.TintColor = Color.red;
			}
			else
			{
				this.powerCostLabel.TintColor = Color.white;
			}
		}
		if (Room.SelectedRoom.Depth > 0 && Room.SelectedRoom.MajorModule != null && !Room.SelectedRoom.MajorModule.IsBuilding)
		{
			this.majorModuleGroup.Visible = true;
		}
		else
		{
			this.majorModuleGroup.Visible = false;
		}
	}

	protected override IEnumerator OnLoad()
	{
		yield return base.OnLoad();
		IGameEventService gameEventManager = Services.GetService<IGameEventService>();
		gameEventManager.OnRoomSelectionChanged += new RoomSelectionEventHandler(this.OnRoomSelectionChanged);
		gameEventManager.OnDungeonFIDSChanged += new DungeonFIDSChangedEventHandler(this.OnDungeonFIDSChanged);
		yield break;
	}

	protected override void Awake()
	{
		base.Awake();
		this.powerLabel = this.powerLabelSwitch.GetComponent<AgePrimitiveLabel>();
	}

	/// <summary>
	/// Removes OnRoomChanged from the previously stored room and adds it to Room.SelectedRoom, so
	/// changes to the old room no longer refresh the panel.
	/// </summary>
	private void OnRoomSelectionChanged(Room selectedRoom)
	{
		if (this.room != null)
		{
			this.room.OnRoomChanged -= new Room.RoomChangedEventHandler(this.OnRoomChanged);
		}
		this.room = selectedRoom;
		if (Room.SelectedRoom != null)
		{
			Room.SelectedRoom.OnRoomChanged += new Room.RoomChangedEventHandler(this.OnRoomChanged);
		}
		this.RefreshContent();
	}

	private void OnRoomChanged()
	{
		this.RefreshContent();
	}

	private void OnDungeonFIDSChanged()
	{
		this.RefreshContent();
	}
}
