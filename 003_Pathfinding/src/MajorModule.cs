/*
 * Implements a room's main module, which is either a normal module or the crystal, chosen from the
 * config name in Init. A normal module can be operated by a hero, whose wit becomes the OperateWit
 * property, and it plays audio on add, spawn and destruction. The crystal hides its base sprite,
 * uses open and close clips, and is taken out through RemoveCrystal, which opens its slot and lets
 * Remove run when the animation signals it has finished. Building a crystal into an exit slot ends
 * the game as a win, and removal and death both clear the room's reference to the module.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Audio;

public class MajorModule : Module
{
	public bool IsCrystal { get; private set; }
	public float OperatingDist { get { return operatingDist; } }
	public bool IsBeingDestroyed { get; set; }

	[SerializeField]
	protected float operatingDist;
	[SerializeField]
	protected ModuleAITarget operateTargetCpnt;

	private IGameEventService gameEventManager;

	public override void Init(ModuleConfig moduleConfig, Room parentRoom, ModuleSlot slot, float buildDuration, bool playAppearanceAnimations = true, bool instantBuild = false)
	{
		// IsCrystal is set before base.Init; the target setups below use it, and the InitAnims and
		// OnHealthChanged overrides read it.
		IsCrystal = moduleConfig.Name == SimulationProperties.MajorModuleCrystal;
		IsBeingDestroyed = false;

		attackTargetCpnt.Init(true, IsCrystal, AITargetType.Crystal);
		repairTargetCpnt.Init(false, IsCrystal, AITargetType.Crystal);
		operateTargetCpnt.Init(false, IsCrystal, AITargetType.Crystal);

		base.Init(moduleConfig, parentRoom, slot, buildDuration, playAppearanceAnimations, instantBuild);

		if (IsCrystal)
		{
			moduleSpriteAnim.OnAnimEvent += new SpriteAnimationRuntime.AnimEventHandler(OnAnimEvent);
			baseSpriteAnim.gameObject.SetActive(false);
		}

		// The level-up effect path drops the runtime type name and an underscore from the config
		// name, e.g. config "MajorModule_Generator" on a MajorModule gives
		// "VFX/LevelUp/Generator"; a missing prefab is only logged.
		string vfxPath = "VFX/LevelUp/" + moduleConfig.Name.ToString().Replace(GetType().ToString() + "_", string.Empty);
		GameObject vfxPrefab = Resources.Load(vfxPath, typeof(GameObject)) as GameObject;
		if (vfxPrefab != null)
		{
			GameObject vfx = Instantiate(vfxPrefab, this.transform.position, this.transform.rotation) as GameObject;
			vfx.transform.parent = transform;
		}
		else
		{
			Diagnostics.LogWarning("No level up VFX found for " + name + " (path=" + vfxPath + ")");
		}
	}

	public override void Power(bool on)
	{
		base.Power(on);
		// While building, the operate target is left alone; OnBuildComplete enables it.
		if (!IsBuilding)
			operateTargetCpnt.SetActive(on);
	}

	/// <summary>
	/// Called when a hero starts operating; StopOperating undoes each step with a wit of 0.
	/// </summary>
	public void Operate(float operatorWit)
	{
		// Set operator
		this.SetSimPropertyBaseValue(SimulationProperties.OperateWit, operatorWit);
		Refresh(true, false);

		// Update Power text in FIDS panel
		gameEventManager.TriggerDungeonFIDSChangedEvent();

		// Update operating particle system
		OperateSubVfxController operateSubVfx = GetComponentInChildren<OperateSubVfxController>();
		if (operateSubVfx != null)
		{
			operateSubVfx.Play();
		}
	}

	public void StopOperating()
	{
		// Reset operator
		this.SetSimPropertyBaseValue(SimulationProperties.OperateWit, 0);
		Refresh(true, false);

		// Update Power text in FIDS panel
		gameEventManager.TriggerDungeonFIDSChangedEvent();

		// Update operating particle system
		OperateSubVfxController operateSubVfx = GetComponentInChildren<OperateSubVfxController>();
		if (operateSubVfx != null)
		{
			operateSubVfx.Stop();
		}
	}

	public override void Remove()
	{
		ParentRoom.MajorModule = null;

		operateTargetCpnt.SetActive(false);

		audioEmitter.PlayEvent("Master/Modules/MainModuleDestruction_01");

		base.Remove();
	}

	/// <summary>
	/// Only valid for a crystal in a CrystalModuleSlot. IsBeingDestroyed blocks further
	/// right-clicks, and Remove runs later from OnAnimEvent when the clip reports it has finished.
	/// </summary>
	public void RemoveCrystal()
	{
		Diagnostics.Assert(IsCrystal);
		IsBeingDestroyed = true;
		moduleSpriteAnim.Play("ModuleOpen", false, "Module", false, 1, null);
		((CrystalModuleSlot)Slot).OpenSlot();
		Slot.UnplugModule();
	}

	protected override void InitAnims()
	{
		base.InitAnims();

		if (IsCrystal)
		{
			AddSpecificAnimation(moduleSpriteAnim, "ModuleOpen");
			AddSpecificAnimation(moduleSpriteAnim, "ModuleClose");
		}
	}

	protected override void OnBuildComplete()
	{
		base.OnBuildComplete();

		IsBeingDestroyed = false;

		if (!IsCrystal)
		{
			audioEmitter.PlayEvent("Master/Environment/SpawnMainModule");
		}
		else
		{
			moduleSpriteAnim.Play("ModuleClose", false, "Module", false, 1, null);
			((CrystalModuleSlot)Slot).CloseSlot();

			// If it's in one of the two exit slots : you win !
			CrystalModuleSlot crystalSlot = Slot as CrystalModuleSlot;
			if (crystalSlot != null && crystalSlot.IsExitSlot)
			{
				IAudioEventService audioEventService = Services.GetService<IAudioEventService>();
				audioEventService.Play2DEvent("Master/Jingles/CrystalWin");

				SingletonManager.Get<Dungeon>(true).GameOver(true);
			}
		}

		// Both kinds become operable only once building finishes.
		operateTargetCpnt.SetActive(true);
	}

	protected override void OnDeath(AttackInfo hit)
	{
		base.OnDeath(hit);

		ParentRoom.MajorModule = null;
		// Frees the slot so another module can be built there.
		Slot.IsAvailable = true;

		audioEmitter.PlayEvent("Master/Modules/MainModuleDestruction_01");
	}

	protected override void Awake()
	{
		base.Awake();

		gameEventManager = Services.GetService<IGameEventService>();
	}

	protected override void OnHealthChanged()
	{
		// Crystals skip the base health reaction.
		if (!IsCrystal)
		{
			base.OnHealthChanged();
		}
	}

	/// <summary>
	/// Waits one frame at a time until the audio emitter is ready before playing the add sound;
	/// crystals play none.
	/// </summary>
	private IEnumerator Start()
	{
		if (!IsCrystal)
		{
			while (!audioEmitter.IsReady) 
			{
				yield return null;
			}
			audioEmitter.PlayEvent("Master/Environment/AddMainModule");
		}
	}

	private void OnAnimEvent(string eventName)
	{
		// Any "OnAnimFinished" from a crystal's module animation removes it; RemoveCrystal is what
		// starts the ModuleOpen clip leading here.
		if (eventName == "OnAnimFinished" && IsCrystal)
		{
			Remove();
		}
	}

	private void OnRightClickDown(ClickDownInfo clickInfo)
	{
		if (IsCrystal)
		{
			if (IsBeingDestroyed)
				return;

			// Taking the crystal requires at least two open rooms; otherwise an error notification
			// is shown and the click keeps propagating.
			if (SingletonManager.Get<Dungeon>(true).OpenRoomsCount < 2)
			{
				Dungeon.EnqueueErrorNotification(AgeLocalizer.Instance.LocalizeString("%Error_OpenDoorBeforeTakingCrystal"));
				return;
			}

			SingletonManager.Get<CrystalPanel>(true).DisplayForModule(this);
			Services.GetService<IInputService>().StopClickEventPropagation();
		}
		else
		{
			ParentRoom.MoveSelectedHeroToRoom();
			Services.GetService<IInputService>().StopClickEventPropagation();
		}
	}
}
