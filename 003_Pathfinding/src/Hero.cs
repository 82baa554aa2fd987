using System.Collections.Generic;
using UnityEngine;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Simulation;

/// <summary>
/// A hero of the squad, or a free one met in the dungeon until he is recruited. Orders move him with
/// his Mover; his AI picks the fights, loot, modules to operate and repair. Levels, healing and
/// recruitment are paid in food.
/// </summary>
public class Hero : SimMonoBehaviour
{
	public delegate void LevelUpEventHandler();
	public delegate void HasCrystalChangedEventHandler(bool hasCrystal);

	public event LevelUpEventHandler OnLevelUp;
	public event HasCrystalChangedEventHandler OnHasCrystalChanged;

	/// <summary>
	/// Level N adds the descriptor "HeroLevelN" (this type) and costs the FoodCost of the HeroLevelConfig of
	/// the same name.
	/// </summary>
	private static readonly StaticString LevelDescriptorType = "HeroLevel";

	private static List<Hero> activeRecruitedHeroes = new List<Hero>();

	[SerializeField] private SpriteAnimationRuntime spriteAnim;
	[SerializeField] private float destroyDelayOnDeath;
	[SerializeField] private float gatheringDuration;

	private Dungeon dungeon;
	private IGameEventService gameEventManager;
	private HeroAI aiCpnt;
	private Attacker attackerCpnt;
	private AITarget attackTargetCpnt;
	private MajorModule operatedModule;
	private Module repairedModule;
	private Item gatheredItem;
	private NPC interactingNPC;

	public static List<Hero> ActiveRecruitedHeroes
	{
		get { return activeRecruitedHeroes; }
	}

	public static Hero SelectedHero { get; private set; }

	public HeroConfig Config { get; private set; }
	public int Level { get; private set; }
	public string LocalizedName { get; private set; }
	public bool HasCrystal { get; private set; }
	public bool IsRecruited { get; private set; }
	public bool IsDismissing { get; private set; }

	/// <summary>
	/// Set once the hero stands in a room; orders are refused before.
	/// </summary>
	public bool IsUsable { get; set; }

	public EquipmentSlot[] EquipmentSlots { get; private set; }
	public Health HealthCpnt { get; private set; }
	public Mover MoverCpnt { get; private set; }
	public AudioEmitter AudioEmitter { get; private set; }

	public bool IsOperating
	{
		get { return this.operatedModule != null; }
	}

	public bool IsRepairing
	{
		get { return this.repairedModule != null; }
	}

	/// <summary>
	/// Selects the recruited hero offset places after the selected one, wrapping around; with no
	/// selected hero the first one is selected.
	/// </summary>
	public static void SwitchHero(int offset)
	{
		int count = Hero.ActiveRecruitedHeroes.Count;
		if (count == 0)
		{
			Hero.SelectedHero = null;
			Services.GetService<IGameEventService>().TriggerHeroSelectionEvent(null);
			return;
		}

		int index = Hero.ActiveRecruitedHeroes.IndexOf(Hero.SelectedHero);
		index = index < 0 ? 0 : (((index + offset) % count) + count) % count;
		Hero.ActiveRecruitedHeroes[index].Select(false);
	}

	/// <summary>
	/// A free hero waits to be recruited; a squad hero is recruited at once, for free. Items given by
	/// category are equipped first; default items then fill the slots still empty when asked.
	/// </summary>
	public void Init(StaticString heroDescName, bool isFree, int level, Dictionary<StaticString, List<ItemPersistentData>> itemsByCategory, bool equipDefaultItems)
	{
		this.dungeon = SingletonManager.Get<Dungeon>();
		this.Config = Databases.GetDatabase<HeroConfig>().GetValue(heroDescName);
		this.name = heroDescName + "_" + this.name;

		this.AddDescriptor(GetDBDescriptorByName(heroDescName));

		foreach (Object resource in Resources.LoadAll(this.Config.SpriteAnimationsPath))
		{
			this.spriteAnim.AddAnimation((SpriteAnimation)resource);
		}

		GuiElement guiElement;
		IGuiService guiService = Services.GetService<IGuiService>();
		if (guiService != null && guiService.GuiPanelHelper.TryGetGuiElement(this.Config.Name, out guiElement))
		{
			this.LocalizedName = AgeLocalizer.Instance.LocalizeString(guiElement.Title);
		}
		else
		{
			this.LocalizedName = this.Config.Name;
		}

		this.Level = 1;
		while (this.Level < level)
		{
			this.LevelUp(false, false);
		}

		this.EquipmentSlots = new EquipmentSlot[this.Config.EquipmentSlots.Length];
		for (int i = 0; i < this.EquipmentSlots.Length; i++)
		{
			this.EquipmentSlots[i] = new EquipmentSlot(this.Config.EquipmentSlots[i], this.GetSimWrapper());
		}
		if (itemsByCategory != null)
		{
			foreach (List<ItemPersistentData> items in itemsByCategory.Values)
			{
				foreach (ItemPersistentData itemData in items)
				{
					InventoryItem item = InventoryItem.BuildInventoryItem(itemData.ItemDescName, itemData.RarityDescName);
					EquipmentSlot.GetBestEquipmentSlotForItem(this.EquipmentSlots, item).EquipItem(item, this.dungeon.GeneralInventory);
				}
			}
		}
		if (equipDefaultItems)
		{
			foreach (EquipmentSlot slot in this.EquipmentSlots)
			{
				InventoryConfig.ItemDatatableReference defaultItem = slot.CategoryParameters.DefaultEquippedItem;
				if (slot.EquippedItem == null && defaultItem != null)
				{
					slot.EquipItem(InventoryItem.BuildInventoryItem(defaultItem.Name, defaultItem.RarityName), this.dungeon.GeneralInventory);
				}
			}
		}

		this.HealthCpnt.SetHealthBarHeight(this.GetSimPropertyValue(SimulationProperties.HealthBarHeight));
		this.HealthCpnt.InitHealth();

		this.spriteAnim.Play(ActionType.Idle);
		this.attackerCpnt.Init(heroDescName);
		this.aiCpnt.Init(heroDescName, false);
		this.attackTargetCpnt.Init(true, true, isFree ? AITargetType.FreeHero : AITargetType.Hero);

		if (!isFree)
		{
			this.Recruit(true);
		}
	}

	/// <summary>
	/// Only a recruited hero can be selected; the camera moves to him when asked.
	/// </summary>
	public void Select(bool focusCamera)
	{
		if (!this.IsRecruited)
		{
			return;
		}

		Hero.SelectedHero = this;
		this.gameEventManager.TriggerHeroSelectionEvent(this);

		if (focusCamera)
		{
			Services.GetService<IGameCameraService>().MoveTo(this.transform.position);
		}
	}

	/// <summary>
	/// Refused when the squad is full (GameConfig's MaxRecruitedHeroCount) or, unless free, when the
	/// food stock cannot pay the hero's RecruitmentFoodCost.
	/// </summary>
	public void Recruit(bool isFree)
	{
		if (this.IsRecruited)
		{
			return;
		}

		if (Hero.ActiveRecruitedHeroes.Count >= Databases.GetDatabase<GameConfig>().GetValues()[0].MaxRecruitedHeroCount)
		{
			Dungeon.EnqueueErrorNotification(AgeLocalizer.Instance.LocalizeString("%Error_HeroRecruitFailSquadFull"));
			return;
		}

		if (!isFree && !this.dungeon.ConsumeFood(this.Config.RecruitmentFoodCost))
		{
			Dungeon.EnqueueErrorNotification(AgeLocalizer.Instance.LocalizeString("%Error_HeroRecruitFailResources"));
			return;
		}

		this.IsRecruited = true;
		Hero.ActiveRecruitedHeroes.Add(this);
		if (this.MoverCpnt.CurrentRoom != null)
		{
			this.MoverCpnt.CurrentRoom.RecruitedHeroCount++;
		}

		this.attackTargetCpnt.UpdateType(AITargetType.Hero);
		this.aiCpnt.StartAI();
		this.gameEventManager.TriggerHeroListChangedEvent();
	}

	/// <summary>
	/// The hero leaves the squad for good; his name goes back to the pool of heroes to meet.
	/// </summary>
	public void Dismiss()
	{
		this.IsDismissing = true;
		Dungeon.AddToHeroConfigPool(this.Config.Name);
		this.aiCpnt.IsActive = false;
		this.HealthCpnt.Suicide();
	}

	/// <summary>
	/// Zero at the last level.
	/// </summary>
	public float GetLevelUpFoodCost()
	{
		HeroLevelConfig levelConfig;
		if (Databases.GetDatabase<HeroLevelConfig>().TryGetValue(Hero.GetLevelDescriptorName(this.Level + 1), out levelConfig))
		{
			return levelConfig.FoodCost;
		}
		return 0f;
	}

	public float GetHealFoodCost()
	{
		return Databases.GetDatabase<GameConfig>().GetValues()[0].HeroHealFoodCost;
	}

	/// <summary>
	/// What the next level adds to each property; null at the last level.
	/// </summary>
	public Dictionary<StaticString, float> GetLevelUpModifiers()
	{
		SimulationDescriptor nextLevelDescriptor;
		if (!Databases.GetDatabase<SimulationDescriptor>().TryGetValue(Hero.GetLevelDescriptorName(this.Level + 1), out nextLevelDescriptor))
		{
			return null;
		}

		Dictionary<StaticString, float> modifiers = new Dictionary<StaticString, float>();
		this.AddModifierValues(modifiers, nextLevelDescriptor, 1f);
		this.AddModifierValues(modifiers, this.GetDescriptorByType(Hero.LevelDescriptorType), -1f);
		return modifiers;
	}

	/// <summary>
	/// Replaces the level descriptor with the next one. The health ratio is kept when asked. Refused at the
	/// last level and, when paid, without the food.
	/// </summary>
	public void LevelUp(bool consumeFood, bool keepHealthRatio)
	{
		float foodCost = this.GetLevelUpFoodCost();
		if (foodCost <= 0f)
		{
			return;
		}

		if (consumeFood && !this.dungeon.ConsumeFood(foodCost))
		{
			Dungeon.EnqueueErrorNotification(AgeLocalizer.Instance.LocalizeString("%Error_HeroLevelUpFailResources"));
			return;
		}

		float healthRatio = keepHealthRatio ? this.HealthCpnt.GetHealthRatio() : 1f;

		this.Level++;
		this.GetSimWrapper().SimulationObject.RemoveDescriptorsByType(Hero.LevelDescriptorType);
		this.AddDescriptor(GetDBDescriptorByName(Hero.GetLevelDescriptorName(this.Level)));

		if (keepHealthRatio)
		{
			this.HealthCpnt.SetHealthRatio(healthRatio);
		}

		if (this.OnLevelUp != null)
		{
			this.OnLevelUp();
		}
	}

	/// <summary>
	/// Gives GameConfig's HeroHealHealthAmount for its HeroHealFoodCost; nothing at full health or without
	/// the food.
	/// </summary>
	public void Heal()
	{
		if (this.HealthCpnt.IsFullLive())
		{
			return;
		}

		if (!this.dungeon.ConsumeFood(this.GetHealFoodCost()))
		{
			Dungeon.EnqueueErrorNotification(AgeLocalizer.Instance.LocalizeString("%Error_HeroHealFailResources"));
			return;
		}

		this.HealthCpnt.AddHealth(Databases.GetDatabase<GameConfig>().GetValues()[0].HeroHealHealthAmount);
	}

	public void MoveToRoom(Room room, bool forceRePath, bool keepOrderUntilArrival)
	{
		this.MoveTo(room.CenterPosition, keepOrderUntilArrival, room, null, forceRePath);
	}

	public void MoveToNPC(NPC npc)
	{
		this.MoveTo(npc.transform.position, true, null, () =>
		{
			this.interactingNPC = npc;
			npc.BeginInteraction(this);
		});
	}

	/// <summary>
	/// The hero walks to the crystal and takes it out of its module: the crystal phase begins.
	/// </summary>
	public void MoveToCrystal(MajorModule crystal)
	{
		this.MoveTo(crystal.transform.position, true, null, () =>
		{
			if (!this.HasCrystal && crystal.IsCrystal && !crystal.IsBeingDestroyed)
			{
				this.TakeCrystal(crystal);
			}
		});
	}

	/// <summary>
	/// The hero carrying the crystal walks to the slot and plugs it there; an exit slot wins the level.
	/// </summary>
	public void MoveToCrystalSlot(ModuleSlot slot)
	{
		this.MoveTo(slot.transform.position, true, null, () =>
		{
			if (this.HasCrystal && slot.IsAvailable)
			{
				this.PlugCrystal(slot);
			}
		});
	}

	/// <summary>
	/// The hero walks to the door and opens it from the room he stands in, which plays a turn.
	/// </summary>
	public void MoveToDoor(Door door)
	{
		this.MoveTo(door.transform.position, true, null, () =>
		{
			Room room = this.MoverCpnt.CurrentRoom;
			if (door != null && (door.Room1 == room || door.Room2 == room))
			{
				door.Open(room, true, false);
			}
		});
	}

	/// <summary>
	/// Called on every AI tick while the target holds: only a new module starts operating.
	/// </summary>
	public void OperateModule(MajorModule module)
	{
		if (this.operatedModule == module)
		{
			return;
		}

		this.StopActions();
		this.operatedModule = module;
		module.Operate(this.GetSimPropertyValue(SimulationProperties.Wit));
		this.PlayActionAnim(module.transform.position);
	}

	public void RepairModule(Module module)
	{
		if (this.repairedModule == module)
		{
			return;
		}

		this.StopActions();
		this.repairedModule = module;
		module.Repair(this.GetSimPropertyValue(SimulationProperties.Wit));
		this.PlayActionAnim(module.transform.position);
	}

	/// <summary>
	/// The hero walks within the item's gathering distance, gathers it for gatheringDuration, then
	/// acquires it.
	/// </summary>
	public void LootItem(Item item)
	{
		if (this.gatheredItem == item || !item.CanBeGathered)
		{
			return;
		}

		if (this.dungeon.GetSqrDistanceFromTo(this.transform.position, item.transform.position) > item.GatheringDist * item.GatheringDist)
		{
			this.MoverCpnt.MoveToPosition(item.transform.position, () => this.LootItem(item));
			return;
		}

		this.StopActions();
		this.gatheredItem = item;
		item.StartGathering(this);
		this.PlayActionAnim(item.transform.position);
		this.Invoke("AcquireGatheredItem", this.gatheringDuration);
	}

	/// <summary>
	/// Called by Room when the hero has entered it; the hero listens to that room only, as NPC does.
	/// </summary>
	public void ChangeCurrentRoom(Room newRoom)
	{
		if (this.MoverCpnt.CurrentRoom != null)
		{
			this.MoverCpnt.CurrentRoom.OnEntityEntered -= this.Room_OnEntityEntered;
		}

		this.MoverCpnt.CurrentRoom = newRoom;
		this.MoverCpnt.CurrentRoom.OnEntityEntered += this.Room_OnEntityEntered;

		if (this.interactingNPC != null && this.interactingNPC.MoverCpnt.CurrentRoom != newRoom)
		{
			this.StopActions();
		}
	}

	public void EndNPCInteraction()
	{
		if (this.interactingNPC != null)
		{
			NPC npc = this.interactingNPC;
			this.interactingNPC = null;
			npc.EndInteraction(this);
		}
	}

	protected override void Awake()
	{
		base.Awake();

		this.MoverCpnt = this.GetComponent<Mover>();
		this.HealthCpnt = this.GetComponent<Health>();
		this.AudioEmitter = this.GetComponent<AudioEmitter>();
		this.aiCpnt = this.GetComponent<HeroAI>();
		this.attackerCpnt = this.GetComponent<Attacker>();
		this.attackTargetCpnt = this.GetComponent<AITarget>();
		this.gameEventManager = Services.GetService<IGameEventService>();

		this.HealthCpnt.OnDeath += this.OnDeath;
		this.aiCpnt.OnTargetChanged += this.StopActions;
	}

	private static StaticString GetLevelDescriptorName(int level)
	{
		return (StaticString)((string)Hero.LevelDescriptorType + level);
	}

	/// <summary>
	/// Adds sign times each modifier value of the descriptor to its target property's entry.
	/// </summary>
	private void AddModifierValues(Dictionary<StaticString, float> modifiers, SimulationDescriptor descriptor, float sign)
	{
		if (descriptor == null || descriptor.SimulationModifierDescriptors == null)
		{
			return;
		}

		SimulationObject simulationObject = this.GetSimWrapper().SimulationObject;
		foreach (SimulationModifierDescriptor modifier in descriptor.SimulationModifierDescriptors)
		{
			float value;
			modifiers.TryGetValue(modifier.TargetPropertyName, out value);
			modifiers[modifier.TargetPropertyName] = value + sign * modifier.ComputeValue(simulationObject, simulationObject);
		}
	}

	/// <summary>
	/// A kept order holds the AI off until arrival, or once inside orderRoom when one is given (a room
	/// order); an order to a spot (crystal, slot, NPC, door) holds to the spot.
	/// </summary>
	private void MoveTo(Vector3 position, bool keepOrder, Room orderRoom, MoveTargetReachedHandler onReached, bool forceRePath = false)
	{
		if (!this.IsUsable)
		{
			return;
		}

		this.StopActions();
		if (keepOrder)
		{
			this.aiCpnt.AllowMoveInterruption(false, orderRoom);
		}

		this.MoverCpnt.MoveToPosition(position, () =>
		{
			this.aiCpnt.AllowMoveInterruption(true, null);
			if (onReached != null)
			{
				onReached();
			}
		}, forceRePath);
	}

	private void TakeCrystal(MajorModule crystal)
	{
		crystal.RemoveCrystal();
		this.SetHasCrystal(true);
		this.AddDescriptor(GetDBDescriptorByName(SimulationProperties.HeroHasCrystal));
		this.attackTargetCpnt.UpdateType(AITargetType.HeroWithCrystal);

		this.dungeon.UpdateCrystalTfm(this.transform);
		this.dungeon.OnCrystalUnplugged();

		foreach (CrystalModuleSlot slot in Object.FindObjectsOfType(typeof(CrystalModuleSlot)))
		{
			if (slot.IsExitSlot)
			{
				this.dungeon.DisplayCrystalAndExitOffscreenMarkers(slot.transform);
			}
		}
	}

	private void PlugCrystal(ModuleSlot slot)
	{
		this.SetHasCrystal(false);
		this.GetSimWrapper().SimulationObject.RemoveDescriptorByName(SimulationProperties.HeroHasCrystal);
		this.Refresh();
		this.attackTargetCpnt.UpdateType(AITargetType.Hero);

		// Built first: on an exit slot the level is won while the crystal quest music still plays.
		slot.ParentRoom.BuildCrystal();
		this.dungeon.OnCrystalPlugged();
	}

	private void SetHasCrystal(bool hasCrystal)
	{
		this.HasCrystal = hasCrystal;
		if (this.OnHasCrystalChanged != null)
		{
			this.OnHasCrystalChanged(hasCrystal);
		}
	}

	private void PlayActionAnim(Vector3 targetPosition)
	{
		this.spriteAnim.SetAnimDirection(targetPosition - this.transform.position);
		this.spriteAnim.Play(ActionType.Action);
	}

	private void AcquireGatheredItem()
	{
		Item item = this.gatheredItem;
		this.gatheredItem = null;
		item.SendGatheringNotifications();
		item.Acquire();
		if (item.Type == ItemType.FIDS)
		{
			// A found resource joins the dungeon, which adds its amounts to the stocks.
			this.dungeon.AddSimChild(item);
		}
		this.spriteAnim.Play(ActionType.Idle);
	}

	/// <summary>
	/// Stops operating, repairing, gathering and any NPC interaction.
	/// </summary>
	private void StopActions()
	{
		if (this.operatedModule != null)
		{
			this.operatedModule.StopOperating();
			this.operatedModule = null;
		}
		if (this.repairedModule != null)
		{
			this.repairedModule.StopRepairing();
			this.repairedModule = null;
		}
		if (this.gatheredItem != null)
		{
			this.CancelInvoke("AcquireGatheredItem");
			this.gatheredItem.StopGathering();
			this.gatheredItem = null;
		}
		if (this.interactingNPC != null)
		{
			this.interactingNPC.CancelInteraction(this);
			this.interactingNPC = null;
		}
	}

	/// <summary>
	/// The hero leaves the squad and his room, drops what he had equipped and disappears after the death
	/// animation.
	/// </summary>
	private void OnDeath(AttackInfo hit)
	{
		this.StopActions();

		if (this.IsRecruited)
		{
			Hero.ActiveRecruitedHeroes.Remove(this);
			if (Hero.SelectedHero == this)
			{
				// The last hero's stats panel closes while it still shows him, as a dismissal's does.
				if (Hero.ActiveRecruitedHeroes.Count == 0 && SingletonManager.Get<HeroStatsPanel>().IsVisible)
				{
					Services.GetService<IGameControlService>().SetHeroStatsPanel(false);
				}
				Hero.SelectedHero = null;
				Hero.SwitchHero(0);
			}
			this.gameEventManager.TriggerHeroListChangedEvent();
		}

		if (this.MoverCpnt.CurrentRoom != null)
		{
			this.dungeon.SpawnHeroLoot(this);
			this.MoverCpnt.CurrentRoom.OnHeroExit(this);
			this.MoverCpnt.CurrentRoom.OnEntityEntered -= this.Room_OnEntityEntered;
		}

		this.spriteAnim.Play(ActionType.Death, false, null);
		Destroy(this.gameObject, this.destroyDelayOnDeath);
	}

	/// <summary>
	/// A free hero offers himself to a recruited hero entering his room: one of his intro dialogs and
	/// the recruitment panel, which both stay until Recruit or Ignore.
	/// </summary>
	private void Room_OnEntityEntered(SimMonoBehaviour entity)
	{
		Hero hero = entity as Hero;
		if (!this.IsRecruited && hero != null && hero.IsRecruited)
		{
			SingletonManager.Get<DialogPanel>().Display(AgeLocalizer.Instance.LocalizeString(Utilities.GetRandom<DialogConfig>(this.Config.IntroDialogs).Text), this.transform);
			SingletonManager.Get<HeroRecruitmentPanel>().Display(this);
		}
	}
}
