/*
 * Top bar showing the dust stock as a bar width and one energy slot per room that may be powered,
 * lit for each powered room. It also runs the crystal attack alert animation and sound, and keeps
 * its toggle in step with the room power toggle mode.
 */
using Cyrotor;
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Framework;
using System;
using System.Collections;
using UnityEngine;

public class DustBarPanel : SingletonGuiPanel
{
	[SerializeField]
	private AgeTransform dustBar;

	[SerializeField]
	private float dustBarMaxWidth;

	[SerializeField]
	private AgeTransform roomEnergyTable;

	[SerializeField]
	private Transform roomEnergyPfb;

	[SerializeField]
	private AgeModifier crystalAttackAlertMod;

	[SerializeField]
	private float crystalAttackAlertDuration;

	private AgeControlToggle toggle;

	private IGameControlService gameControlManager;

	private IAudioEventService audioEventService;

	private global::FMOD.Event crystalAttackAlertSFX;

	public override void RefreshContent()
	{
		base.RefreshContent();
		Dungeon dungeon = SingletonManager.Get<Dungeon>(true);
		// Width scales with the stock fraction: max width 200 and a stock of 30 out of 120 give
		// 50.
		this.dustBar.Width = this.dustBarMaxWidth * (dungeon.DustStock / dungeon.GetMaxDustStock());
		this.roomEnergyTable.ReserveChildren(dungeon.GetMaxPoweredRoomCount(), this.roomEnergyPfb, "Item");
		// The array only sets the row count; RefreshRoomEnergy ignores its null items and uses the
		// index alone.
		this.roomEnergyTable.RefreshChildrenArray(new object[dungeon.GetMaxPoweredRoomCount()], new AgeTransform.RefreshTableItem<object>(this.RefreshRoomEnergy), true, false);
	}

	/// <summary>
	/// Each call restarts the stop timer, so the alert ends crystalAttackAlertDuration seconds
	/// after the latest call. The animation restarts only if it is not running or no longer
	/// repeating, and the alarm sound starts only while no handle is held.
	/// </summary>
	public void PlayCrystalAttackAlert()
	{
		base.CancelInvoke("StopCrystalAttackAlert");
		if (!this.crystalAttackAlertMod.IsStarted() || !this.crystalAttackAlertMod.Repeating)
		{
			this.crystalAttackAlertMod.StartAnimation();
		}
		this.crystalAttackAlertMod.Repeating = true;
		base.Invoke("StopCrystalAttackAlert", this.crystalAttackAlertDuration);
		if (this.crystalAttackAlertSFX == null)
		{
			this.crystalAttackAlertSFX = this.audioEventService.Play2DEvent("Master/Environment/CrystalAlarm");
		}
	}

	protected override void Awake()
	{
		base.Awake();
		this.toggle = base.GetComponent<AgeControlToggle>();
	}

	protected override IEnumerator OnLoad()
	{
		yield return base.OnLoad();
		this.gameControlManager = Services.GetService<IGameControlService>();
		this.audioEventService = Services.GetService<IAudioEventService>();
		IGameEventService gameEventManager = Services.GetService<IGameEventService>();
		gameEventManager.OnDungeonFIDSChanged += new DungeonFIDSChangedEventHandler(this.OnDungeonFIDSChanged);
		this.gameControlManager.OnRoomPowerToggleModeChanged += new RoomPowerModeChangedEventHandler(this.OnRoomPowerToggleModeChanged);
		yield break;
	}

	/// <summary>
	/// Turns animation repeating off and stops the sound, clearing the handle so the next alert can
	/// start it again.
	/// </summary>
	private void StopCrystalAttackAlert()
	{
		this.crystalAttackAlertMod.Repeating = false;
		if (this.crystalAttackAlertSFX != null)
		{
			this.audioEventService.StopEvent(this.crystalAttackAlertSFX, true, false);
			this.crystalAttackAlertSFX = null;
		}
	}

	private void RefreshRoomEnergy(AgeTransform tableItem, object obj, int index)
	{
		// Slot index 0 lights when at least one room is powered; with 2 powered rooms, slots 0 and
		// 1 light.
		tableItem.GetComponent<RoomEnergyPanel>().SetState(index + 1 <= SingletonManager.Get<Dungeon>(true).GetPoweredRoomCount());
	}

	private void OnDungeonFIDSChanged()
	{
		this.RefreshContent();
	}

	/// <summary>
	/// Follows mode changes made elsewhere so the bar toggle shows the current mode.
	/// </summary>
	private void OnRoomPowerToggleModeChanged(bool on)
	{
		if (this.toggle != null)
		{
			this.toggle.State = on;
		}
	}

	/// <summary>
	/// Applies the bar toggle's state as the room power toggle mode.
	/// </summary>
	private void OnDustBarClick()
	{
		this.gameControlManager.SetRoomPowerToggleMode(this.toggle.State);
	}
}
