/*
 * Represents a pickup placed in a room that heroes gather and then acquire. Init sets its
 * identity, loads its material, descriptor and effects, and rolls any resource amounts the
 * descriptor leaves at zero. StartGathering and StopGathering toggle gathering, and Acquire hides
 * the item, plays the acquired effect and, for blueprints, attaches it to the dungeon's
 * simulation. Update keeps the gathering effect running while the item is gathered and destroys
 * the object once it is acquired and every effect has stopped. The notification methods build
 * localized text from the item type, with OnNotificationClick as the callback that opens the
 * matching construction tab.
 */
using System;
using UnityEngine;
using Cyrotor;

public class Item : SimMonoBehaviour
{
	public bool IsAcquired { get; private set; }
	public StaticString ItemName { get; private set; }
	public ItemType Type { get; private set; }
	public bool CanBeGathered { get; private set; }
	public Room ParentRoom { get; private set; }

	public float GatheringDist { get { return gatheringDist; } }
	/// <summary>
	/// Set by StartGathering and cleared by StopGathering; subclasses read it to pick which
	/// animation to loop.
	/// </summary>
	protected bool isBeingGathered;

	[SerializeField]
	private float gatheringDist;
	[SerializeField]
	private Renderer spriteRnd;
	private ParticleSystem gatheringVfxParticle;
	private ParticleSystem acquiredVfxParticle;
	private AITarget lootTargetCpnt;
	private AudioEmitter audioEmitter;

	/// <summary>
	/// Must run after Awake, since it initializes lootTargetCpnt, which Awake fetches. The
	/// material, descriptor and effect lookups below are all keyed by itemName.
	/// </summary>
	public virtual void Init(StaticString itemName, Room spawnRoom, ItemType type)
	{
		this.ItemName = itemName;
		this.Type = type;

		// Prefixes the object name, e.g. item "Chest" on an object named "Item(Clone)" gives
		// "Chest_Item(Clone)"; the error message below quotes this prefixed name.
		name = itemName + "_" + name;

		this.ParentRoom = spawnRoom;

		if (spriteRnd != null)
		{
			string matPath = "Materials/Items/" + (string)this.ItemName;
			Material itemMat = Resources.Load(matPath, typeof(Material)) as Material;
			// A missing material is only logged; the renderer is still enabled below with whatever
			// material it already had.
			if (itemMat == null)
			{
				Diagnostics.LogError("Unable to find \"" + name + "\" item texture (path=" + matPath + ")");
			}
			else
			{
				spriteRnd.material = itemMat;
			}

			spriteRnd.enabled = true;
		}

		// The descriptor named Item_<itemName> supplies the resource properties and the Min/Max
		// ranges read next.
		AddDescriptor(GetDBDescriptorByName("Item_" + itemName));

		// FIDS must be generated
		if (GetSimPropertyValue(SimulationProperties.Food) == 0)
		{
			this.SetSimPropertyBaseValue(SimulationProperties.Food,
				Mathf.Round(UnityEngine.Random.Range(GetSimPropertyValue(SimulationProperties.MinFood), GetSimPropertyValue(SimulationProperties.MaxFood)))
			);
			Refresh(false, false);
		}
		if (GetSimPropertyValue(SimulationProperties.Industry) == 0)
		{
			this.SetSimPropertyBaseValue(SimulationProperties.Industry,
				Mathf.Round(UnityEngine.Random.Range(GetSimPropertyValue(SimulationProperties.MinIndustry), GetSimPropertyValue(SimulationProperties.MaxIndustry)))
			);
			Refresh(false, false);
		}
		if (GetSimPropertyValue(SimulationProperties.Dust) == 0)
		{
			this.SetSimPropertyBaseValue(SimulationProperties.Dust,
				Mathf.Round(UnityEngine.Random.Range(GetSimPropertyValue(SimulationProperties.MinDust), GetSimPropertyValue(SimulationProperties.MaxDust)))
			);
			Refresh(false, false);
		}
		if (GetSimPropertyValue(SimulationProperties.Science) == 0)
		{
			this.SetSimPropertyBaseValue(SimulationProperties.Science,
				Mathf.Round(UnityEngine.Random.Range(GetSimPropertyValue(SimulationProperties.MinScience), GetSimPropertyValue(SimulationProperties.MaxScience)))
			);
			Refresh(false, false);
		}

		// The gathering effect is optional; when its prefab is absent gatheringVfxParticle stays
		// null and the gathering and destroy checks treat it as finished.
		GameObject gatheringVfxPrefab = Resources.Load("VFX/Items/" + itemName + "/ItemGathering", typeof(GameObject)) as GameObject;
		if (gatheringVfxPrefab != null)
		{
			GameObject gatheringVfx = Instantiate(gatheringVfxPrefab, this.transform.position, this.transform.rotation) as GameObject;
			// Parenting keeps the effect on the item, and it is destroyed along with the item's
			// GameObject.
			gatheringVfx.transform.parent = this.transform;
			gatheringVfxParticle = gatheringVfx.GetComponent<ParticleSystem>();
		}

		GameObject acquiredVfxPrefab = Resources.Load("VFX/Items/" + itemName + "/ItemAcquired", typeof(GameObject)) as GameObject;
		// Falls back to a shared default effect when the item has no acquired effect of its own.
		if (acquiredVfxPrefab == null)
			acquiredVfxPrefab = Resources.Load("VFX/Items/ItemAcquiredDefault", typeof(GameObject)) as GameObject;
		if (acquiredVfxPrefab != null)
		{
			GameObject acquiredVfx = Instantiate(acquiredVfxPrefab, this.transform.position, this.transform.rotation) as GameObject;
			acquiredVfx.transform.parent = this.transform;
			acquiredVfxParticle = acquiredVfx.GetComponent<ParticleSystem>();
		}

		// The item becomes gatherable and a live loot target for AI only once Init completes.
		CanBeGathered = true;
		lootTargetCpnt.Init(true, false, AITargetType.Crystal);
	}

	public virtual void StartGathering(Hero gatherer)
	{
		// A second start while already gathering is logged and ignored, leaving the state
		// unchanged.
		if (isBeingGathered)
		{
			Diagnostics.LogError("Already gathered");
			return;
		}

		isBeingGathered = true;
		CanBeGathered = false;

		// Sound
		switch (this.Type)
		{
			case ItemType.ItemHero:
			case ItemType.Chest:
				this.audioEmitter.PlayEvent("Master/Environment/OpenCrest");
				break;
		}
	}

	/// <summary>
	/// Makes the item gatherable again; UpdateRendering stops restarting the gathering effect once
	/// the flag is cleared.
	/// </summary>
	public virtual void StopGathering()
	{
		isBeingGathered = false;
		CanBeGathered = true;
	}

	/// <summary>
	/// Marks the item acquired, after which Update destroys it as soon as CanBeDestroyed allows.
	/// The loot target is switched off first so AI no longer aims at it.
	/// </summary>
	public virtual void Acquire()
	{
		lootTargetCpnt.SetActive(false);

		if (acquiredVfxParticle != null)
			acquiredVfxParticle.Play(true);

		if (spriteRnd != null)
			spriteRnd.enabled = false;

		IsAcquired = true;

		// Adding module blueprints to sim tree
		switch (this.Type)
		{
			case ItemType.MajorModuleBlueprint:
			case ItemType.MinorModuleSupportBlueprint:
			case ItemType.MinorModuleOffenseBlueprint:
			case ItemType.MinorModuleDebuffBlueprint:
				// Blueprint items become simulation children of the dungeon, and the construction
				// panel is refreshed so its content reflects the new child.
				SingletonManager.Get<Dungeon>(true).AddSimChild(this);
				SingletonManager.Get<ConstructionPanel>(true).RefreshContent();
				break;
		}
	}

	/// <summary>
	/// Returns an empty string for types other than FIDS and blueprints. For blueprints the title
	/// key comes from the config name with "BP_" removed, e.g. "BP_Turret" looks up
	/// "%Turret_Title".
	/// </summary>
	public virtual string GetSpawnNotificationDescription(ItemConfig itemConfig)
	{
		AgeLocalizer localizer = AgeLocalizer.Instance;
		string itemNotificationDesc = string.Empty;

		switch (this.Type)
		{
			case ItemType.FIDS:
				StaticString fidsType;
				float fidsAmount = this.GetFIDSAmount(out fidsType);
				itemNotificationDesc = localizer.LocalizeString("%Event_ItemFIDS").Replace("$FIDSType", localizer.LocalizeString("%FIDS_" + fidsType)).Replace("$FIDSAmount", fidsAmount.ToString());
				break;

			case ItemType.MajorModuleBlueprint:
			case ItemType.MinorModuleSupportBlueprint:
			case ItemType.MinorModuleOffenseBlueprint:
			case ItemType.MinorModuleDebuffBlueprint:
				itemNotificationDesc = localizer.LocalizeString("%Event_ItemBP").Replace("$ModuleName", localizer.LocalizeString("%" + itemConfig.Name.ToString().Replace("BP_", string.Empty) + "_Title"));
				break;
		}

		return itemNotificationDesc;
	}

	/// <summary>
	/// Only blueprint items that have an item descriptor enqueue a notification; the title key
	/// drops "Item_BP_" from the descriptor name, e.g. "Item_BP_Turret" gives "%Turret_Title".
	/// </summary>
	public virtual void SendGatheringNotifications()
	{
		switch (this.Type)
		{
			case ItemType.MajorModuleBlueprint:
			case ItemType.MinorModuleSupportBlueprint:
			case ItemType.MinorModuleOffenseBlueprint:
			case ItemType.MinorModuleDebuffBlueprint:
				Cyrotor.Unity.Simulation.SimulationDescriptor itemDesc = GetDescriptorByType(SimulationProperties.SimDescTypeItem);
				if (itemDesc != null)
				{
					Dungeon.EnqueueNotification(
						AgeLocalizer.Instance.LocalizeString("%Notification_NewBluePrint").Replace("$BluePrintName", AgeLocalizer.Instance.LocalizeString("%" + itemDesc.Name.ToString().Replace("Item_BP_", string.Empty) + "_Title")),
						OnNotificationClick);
				}
				break;
		}
	}

	/// <summary>
	/// Checks Food, Industry, Dust and Science in that order and reports the first positive one,
	/// e.g. Food 0, Industry 5, Dust 3 returns 5 with Industry. With none positive it returns 0 and
	/// an empty type.
	/// </summary>
	public float GetFIDSAmount(out StaticString fidsType)
	{
		if (GetSimPropertyValue(SimulationProperties.Food) > 0)
		{
			fidsType = SimulationProperties.Food;
			return GetSimPropertyValue(SimulationProperties.Food);
		}
		if (GetSimPropertyValue(SimulationProperties.Industry) > 0)
		{
			fidsType = SimulationProperties.Industry;
			return GetSimPropertyValue(SimulationProperties.Industry);
		}
		if (GetSimPropertyValue(SimulationProperties.Dust) > 0)
		{
			fidsType = SimulationProperties.Dust;
			return GetSimPropertyValue(SimulationProperties.Dust);
		}
		if (GetSimPropertyValue(SimulationProperties.Science) > 0)
		{
			fidsType = SimulationProperties.Science;
			return GetSimPropertyValue(SimulationProperties.Science);
		}

		fidsType = string.Empty;
		return 0;
	}

	/// <summary>
	/// Maps each blueprint type to its construction panel tab index (major 0, debuff 1, offense 2,
	/// support 3); any other type leaves the selected tab unchanged.
	/// </summary>
	public virtual void OnNotificationClick()
	{
		ConstructionPanel constructPanel = SingletonManager.Get<ConstructionPanel>(true);

		// Select the right tab
		switch (this.Type)
		{
			case ItemType.MajorModuleBlueprint:
				constructPanel.SelectCategoryByIndex(0);
				break;

			case ItemType.MinorModuleDebuffBlueprint:
				constructPanel.SelectCategoryByIndex(1);
				break;

			case ItemType.MinorModuleOffenseBlueprint:
				constructPanel.SelectCategoryByIndex(2);
				break;

			case ItemType.MinorModuleSupportBlueprint:
				constructPanel.SelectCategoryByIndex(3);
				break;
		}
	}

	/// <summary>
	/// While gathering, the gathering effect is restarted whenever it stops, so it repeats until
	/// the item is acquired or gathering stops.
	/// </summary>
	protected virtual void UpdateRendering()
	{
		if (isBeingGathered && !IsAcquired)
		{
			UpdateGatheringVfx();
		}
	}

	/// <summary>
	/// True only when neither effect is playing; an effect that was never loaded counts as
	/// finished.
	/// </summary>
	protected virtual bool CanBeDestroyed()
	{
		return IsGatheringVfxFinished() && IsAcquiredVfxFinished();
	}

	private void UpdateGatheringVfx()
	{
		if (gatheringVfxParticle != null && !gatheringVfxParticle.isPlaying)
			gatheringVfxParticle.Play(true);
	}

	protected override void Awake()
	{
		base.Awake();

		lootTargetCpnt = GetComponent<AITarget>();
		audioEmitter = GetComponent<AudioEmitter>();
	}

	private void Update()
	{
		// Destroy also removes the parented effects; IsAcquired is cleared and rendering is
		// skipped for this frame.
		if (IsAcquired && CanBeDestroyed())
		{
			UnityEngine.GameObject.Destroy(gameObject);
			IsAcquired = false;
			return;
		}

		UpdateRendering();
	}

	private bool IsGatheringVfxFinished()
	{
		return gatheringVfxParticle == null || !gatheringVfxParticle.isPlaying;
	}

	private bool IsAcquiredVfxFinished()
	{
		return acquiredVfxParticle == null || !acquiredVfxParticle.isPlaying;
	}
}
