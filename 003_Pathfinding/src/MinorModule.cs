/*
 * Implements a room's secondary module: it plays audio on add, spawn and destruction, keeps the
 * room's MinorModules list in step on removal and death, and turns right-clicks into moving the
 * selected hero into the room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Audio;

public class MinorModule : Module
{
	public override void Init(ModuleConfig moduleConfig, Room parentRoom, ModuleSlot slot, float buildDuration, bool playAppearanceAnimations = true, bool instantBuild = false)
	{
		// Unlike MajorModule, the attack and repair targets are set up after base.Init, and never
		// as crystals.
		base.Init(moduleConfig, parentRoom, slot, buildDuration, playAppearanceAnimations, instantBuild);

		attackTargetCpnt.Init(true, false, AITargetType.Crystal);
		repairTargetCpnt.Init(false, false, AITargetType.Crystal);
	}

	public override void Remove()
	{
		ParentRoom.MinorModules.Remove(this);
		audioEmitter.PlayEvent("Master/Modules/MinorModuleDestruction_01");
		base.Remove();
	}

	protected override void OnBuildComplete()
	{
		base.OnBuildComplete();

		audioEmitter.PlayEvent("Master/Environment/SpawnMinorModule");
		// Refreshes the parent room once the new module is built.
		ParentRoom.Refresh(false, true);
	}

	protected override void OnDeath(AttackInfo hit)
	{
		base.OnDeath(hit);

		ParentRoom.MinorModules.Remove(this);
		Slot.IsAvailable = true;

		audioEmitter.PlayEvent("Master/Modules/MinorModuleDestruction_01");
	}

	private IEnumerator Start()
	{
		while (!audioEmitter.IsReady)
		{
			yield return null;
		}
		audioEmitter.PlayEvent("Master/Environment/AddMinorModule");
	}

	/// <summary>
	/// Any right-click hit other than this module, a room, a floor tile or the camera drag surface
	/// makes this handler return without acting, leaving the click to that object; otherwise the
	/// selected hero is sent to this room.
	/// </summary>
	private void OnRightClickDown(ClickDownInfo clickInfo)
	{
		IInputService inputService = Services.GetService<IInputService>();

		// Start with simple obstacles
		foreach (ClickDownInfo info in inputService.RightClickInfos)
		{
			if (info.HitCollider.gameObject == this.gameObject)
				continue;
			if (info.HitCollider.GetComponent<Room>() != null)
				continue;
			if (info.HitCollider.GetComponent<FloorTile>() != null)
				continue;
			if (info.HitCollider.GetComponent<CameraDragSupport>() != null)
				continue;

			// We stop here because there are other colliders (probably other modules)
			return;
		}

		ParentRoom.MoveSelectedHeroToRoom();
		Services.GetService<IInputService>().StopClickEventPropagation();
	}
}
