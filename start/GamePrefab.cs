using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game prefab that the game manager instantiates for each game and level: the game with its
/// player controller repository, the dungeon with its hero, mob, item and marker prefabs, the
/// generator with its room templates (a 3x3 pack of rooms joined by doors, the middle one the start
/// room) and its door, door step, slot and light blocker prefabs, and the pathfinding object; plus
/// the sprite animations that characters, chests and modules load, as the project's resources.
/// </summary>
public static class GamePrefab
{
	public const int FloorLayer = 8;
	public const int DoorLayer = 9;
	public const int HeroLayer = 10;
	public const int CamDragSupportLayer = 11;
	public const int MajorModuleLayer = 12;
	public const int MinorModuleLayer = 13;

	/// <summary>
	/// The project's layers from FloorLayer on, by the names the code asks for.
	/// </summary>
	public static readonly string[] LayerNames = { "Floor", "Door", "Hero", "CamDragSupport", "MajorModule", "MinorModule" };
	public const float RoomSize = 10f;

	private static readonly string[] AnimNames = { "Idle", "Run", "Action", "Hurt", "Death" };
	private static readonly string[] NPCAnimNames = { "Interact", "InteractStart", "InteractEnd1", "InteractEnd2" };
	private static readonly string[] ChestAnimNames = { "Item", "ItemStartGathering", "ItemGathering", "ItemStopGathering", "ItemDisappear" };
	private static readonly string[] ModuleAnimNames = { "Base", "BaseAppear", "BaseBroken", "Module", "ModuleAppear", "ModuleBroken", "Building", "ModuleOpen", "ModuleClose" };

	/// <summary>
	/// The sprite animation folders of the heroes, the mobs and the NPCs.
	/// </summary>
	private static readonly string[] CharacterAnims = { "Heroes/Gorg", "Heroes/Sara", "Heroes/Max", "Heroes/Opal", "Mob/Brute", "Mob/Crawler", "NPC/Merchant" };

	private static GameObject projectile;

	private static GameObject slotHighlight;

	private static Material spriteMaterial;

	public static GameObject Create()
	{
		// Art: a blank placeholder.
		GamePrefab.spriteMaterial = new Material(new Shader()) { name = "Sprite", mainTexture = new Texture2D(32, 32) };
		foreach (string path in GamePrefab.CharacterAnims)
		{
			GamePrefab.RegisterAnims("SpriteAnimations/" + path, GamePrefab.AnimNames);
		}
		GamePrefab.RegisterAnims("SpriteAnimations/NPC/Merchant", GamePrefab.NPCAnimNames);
		GamePrefab.RegisterAnims("SpriteAnimations/Items/Chest", GamePrefab.ChestAnimNames);
		GamePrefab.RegisterAnims("SpriteAnimations/MajorModule/Default", GamePrefab.ModuleAnimNames);
		GamePrefab.RegisterAnims("SpriteAnimations/MinorModule/Default", GamePrefab.ModuleAnimNames);

		GamePrefab.projectile = GamePrefab.Prefab("Projectile", typeof(AttackProjectile)).gameObject;
		Scene.Set(GamePrefab.projectile.GetComponent<AttackProjectile>(), "hitDistance", 0.5f);
		GamePrefab.slotHighlight = GamePrefab.Prefab("SlotHighlight", typeof(AgeTransform), typeof(GamePositionSync), typeof(ModuleSlotHighlightPanel)).gameObject;

		GameObject game = new GameObject("Game");
		game.transform.parent = Scene.Prefabs;
		game.AddComponent<Game>();
		game.AddComponent<PlayerControllerRepository>();

		GameObject astar = GamePrefab.Part(game, "AstarPath");
		AstarPath astarPath = astar.AddComponent<AstarPath>();
		Pathfinding.GridGraph grid = astarPath.graphs[0];
		grid.walkableLayers = 1 << GamePrefab.FloorLayer;
		grid.obstacleLayers = 1 << GamePrefab.DoorLayer;
		astar.SetActive(true);

		Transform templates = GamePrefab.Templates(game);
		GameObject dungeonObject = GamePrefab.Part(game, "Dungeon");
		Dungeon dungeon = dungeonObject.AddComponent<Dungeon>();
		Scene.Set(dungeon, "containerScale", Vector3.one);
		Scene.Set(dungeon, "tileSize", new Vector3(2f, 1f, 2f));
		Scene.Set(dungeon, "powerPulsePeriod", 1000f);
		Scene.Set(dungeon, "openedDoorScoreBonus", 10f);
		Scene.Set(dungeon, "mobKilledScoreBonus", 5f);
		Scene.Set(dungeon, "waveMarkerDisplayDuration", 5f);
		// The ambient light's animation: its crystal phase clip, and the default one it goes back to.
		Animation ambiantLight = Scene.Child(dungeonObject.transform, "AmbiantLight", Vector3.zero, typeof(Animation)).GetComponent<Animation>();
		foreach (string clip in new[] { "CrystalPhase", "Default" })
		{
			ambiantLight.AddClip(new AnimationClip { name = clip, length = 1f }, clip);
		}
		Scene.Set(dungeon, "ambiantLightCrystalPhaseAnim", ambiantLight);
		GameObject hero = GamePrefab.Character("Hero", GamePrefab.HeroLayer, typeof(Hero), typeof(HeroAI), typeof(MovableAITarget), typeof(HeroCursorTarget));
		Scene.Set(hero.GetComponent<Hero>(), "gatheringDuration", 1f);
		Scene.Set(dungeon, "heroPfb", hero);
		GameObject mob = GamePrefab.Character("Mob", 0, typeof(Mob), typeof(MobAI), typeof(MovableAITarget));
		// The runtime that Mob requires on its root is the one its attacker plays the attack on. It stays
		// disabled: a playing sprite puts its object back in place each frame, and the mob's sprite is its child.
		SpriteAnimationRuntime attack = mob.GetComponent<SpriteAnimationRuntime>();
		Scene.Set(attack, "anims", new[] { GamePrefab.Anim("Action") });
		attack.enabled = false;
		Scene.Set(mob.GetComponent<Mob>(), "dustLootPfb", GamePrefab.DustLoot());
		Scene.Set(dungeon, "mobPfb", mob);
		Scene.Set(dungeon, "itemPfb", GamePrefab.Loot("Item", typeof(ItemHero)));
		Scene.Set(dungeon, "itemsPfb", new[] { new ItemConfig.ItemConfigPrefab { Type = ItemType.FIDS, Prefab = GamePrefab.Loot("FIDSItem", typeof(Item)) } });
		Scene.Set(dungeon, "npcPfb", GamePrefab.Merchant());
		Scene.Set(dungeon, "offscreenMarkerPfb", GamePrefab.OffscreenMarker());
		Scene.Singleton<Dungeon>(dungeonObject);
		// A saved game's dust loot comes back as the mobs' dust loot.
		Scene.Set(dungeon, "dustLootPfb", Scene.Prefabs.Find("DustLoot").gameObject);

		GameObject generatorObject = GamePrefab.Part(game, "DungeonGenerator");
		DungeonGenerator2 generator = generatorObject.AddComponent<DungeonGenerator2>();
		Scene.Set(generator, "templateDBContainerTfm", templates);
		Scene.Set(generator, "initSlotType", "Pack");
		Scene.Set(generator, "slotPfb", GamePrefab.Prefab("Slot", typeof(TemplateSlot)).gameObject);
		Transform door = Scene.Child(Scene.Prefabs, "Door", Vector3.zero, typeof(Door), typeof(DoorCursorTarget));
		Scene.Set(door.GetComponent<DoorCursorTarget>(), "door", door.GetComponent<Door>());
		Scene.Set(generator, "doorPfb", Scene.Box(GamePrefab.Prefab(door), GamePrefab.DoorLayer, new Vector3(3f, 3f, 3f), false).gameObject);
		Scene.Set(generator, "doorStepPfb", Scene.Box(GamePrefab.Prefab("DoorStep", typeof(DoorStep)), GamePrefab.FloorLayer, new Vector3(3f, 0.2f, 3f), false).gameObject);
		Scene.Set(generator, "lightBlockerPfb", GamePrefab.Prefab("LightBlocker").gameObject);
		Scene.Singleton<DungeonGenerator2>(generatorObject);

		// Sprites draw a quad with the blank material.
		Mesh quad = new Mesh { name = "Quad", vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) } };
		foreach (SpriteController sprite in Scene.Prefabs.GetComponentsInChildren<SpriteController>(true))
		{
			sprite.gameObject.AddComponent<MeshFilter>().sharedMesh = quad;
			sprite.renderer.sharedMaterial = GamePrefab.spriteMaterial;
		}
		return game;
	}

	/// <summary>
	/// Dust that a dead mob drops: it flies to a hero of its room, who takes it from close by.
	/// </summary>
	private static GameObject DustLoot()
	{
		MobDustLoot loot = GamePrefab.Prefab("DustLoot", typeof(AudioEmitter), typeof(MobDustLoot)).GetComponent<MobDustLoot>();
		Scene.Set(loot, "moveSpeed", 4f);
		Scene.Set(loot, "captureDist", 0.5f);
		Scene.Set(loot, "destroyDelay", 0.5f);
		return loot.gameObject;
	}

	/// <summary>
	/// Loot lying in a room (a chest of hero gear, or resources): a hero loots it from close by.
	/// </summary>
	private static GameObject Loot(string name, Type item)
	{
		Transform loot = GamePrefab.Prefab(name, item, typeof(ItemAITarget), typeof(AudioEmitter));
		Scene.Set(loot.GetComponent<Item>(), "gatheringDist", 1.5f);
		ItemAITarget target = loot.GetComponent<ItemAITarget>();
		Scene.Set(target, "type", AITargetType.Item);
		Scene.Set(target, "interaction", AIInteraction.Loot);
		return loot.gameObject;
	}

	/// <summary>
	/// The merchant: a character with its NPC target, whose intro dialog stays a few seconds.
	/// </summary>
	private static GameObject Merchant()
	{
		GameObject merchant = GamePrefab.Character("NPC", 0, typeof(NPCMerchant), typeof(MovableAITarget), typeof(NPCCursorTarget));
		Scene.Set(merchant.GetComponent<MovableAITarget>(), "type", AITargetType.NPC);
		Scene.Set(merchant.GetComponent<NPCMerchant>(), "introDialogDuration", 3f);
		return merchant;
	}

	/// <summary>
	/// A child object of the game prefab, waiting inactive until it is wired.
	/// </summary>
	private static GameObject Part(GameObject game, string name)
	{
		GameObject part = new GameObject(name);
		part.transform.parent = game.transform;
		part.SetActive(false);
		return part;
	}

	private static void RegisterAnims(string path, string[] names)
	{
		foreach (string name in names)
		{
			Host.RegisterResource(path + "/" + name, GamePrefab.Anim(name));
		}
	}

	/// <summary>
	/// A sprite animation of one blank frame.
	/// </summary>
	private static SpriteAnimation Anim(string name)
	{
		SpriteAnimation anim = ScriptableObject.CreateInstance<SpriteAnimation>();
		anim.name = name;
		anim.Config = new SpriteAnimationConfig { Mat = GamePrefab.spriteMaterial, FrameRate = 10f, FrameCount = 1, TileWidth = 32, TileHeight = 32, FrameTimings = new FrameTiming[0], FrameEvents = GamePrefab.FrameEvents(name) };
		return anim;
	}

	/// <summary>
	/// The frame events that the code waits for: the crystal module leaves on the last frame of its opening.
	/// </summary>
	private static FrameEvent[] FrameEvents(string name)
	{
		return name == "ModuleOpen" ? new[] { new FrameEvent { FrameIndex = 0, EventName = "OnAnimFinished" } } : new FrameEvent[0];
	}

	/// <summary>
	/// The template tree: the "Pack" template lays a 3x3 grid of "Room" slots, the middle one asking
	/// for the start room; each room template opens a door hot spot on each side.
	/// </summary>
	private static Transform Templates(GameObject game)
	{
		float half = GamePrefab.RoomSize / 2f;
		TemplateHotSpot[] hotSpots =
		{
			new TemplateHotSpot { RelPosition = new Vector3(0f, 0f, half), AutoTag = "DoorN" },
			new TemplateHotSpot { RelPosition = new Vector3(0f, 0f, -half), AutoTag = "DoorS" },
			new TemplateHotSpot { RelPosition = new Vector3(half, 0f, 0f), AutoTag = "DoorE" },
			new TemplateHotSpot { RelPosition = new Vector3(-half, 0f, 0f), AutoTag = "DoorW" },
		};
		GameObject manager = GamePrefab.Part(game, "TemplateManager");
		Scene.Set(manager.AddComponent<TemplateManager>(), "templateTypes", new[]
		{
			new TemplateTypeData { Name = "Pack", Size = new Vector3(3f, 1f, 3f) * GamePrefab.RoomSize, HotSpots = new TemplateHotSpot[0] },
			new TemplateTypeData { Name = "Room", Size = new Vector3(GamePrefab.RoomSize, 4f, GamePrefab.RoomSize), HotSpots = hotSpots, SpecificPfb = GamePrefab.RoomPrefab() },
		});
		Scene.Singleton<TemplateManager>(manager);

		Transform container = GamePrefab.Part(game, "Templates").transform;
		Transform pack = GamePrefab.Template(container, "Pack", "Pack");
		for (int x = -1; x <= 1; x++)
		{
			for (int z = -1; z <= 1; z++)
			{
				TemplateSlot slot = new GameObject("Slot").AddComponent<TemplateSlot>();
				slot.transform.parent = pack;
				slot.transform.localPosition = new Vector3(x, 0f, z) * GamePrefab.RoomSize;
				slot.Type = "Room";
				slot.MandatoryTags = new[] { new TemplateTag(TemplateTagCategory.Room, x == 0 && z == 0 ? "StartRoom" : "Default") };
				slot.ForbiddenTags = slot.RecursiveMandatoryTags = slot.RecursiveForbiddenTags = new TemplateTag[0];
			}
		}
		foreach (string room in new[] { "StartRoom", "Hall", "Cave" })
		{
			GamePrefab.RoomContent(GamePrefab.Template(container, room, "Room", new TemplateTag(TemplateTagCategory.Room, room == "StartRoom" ? room : "Default")));
		}
		return container;
	}

	/// <summary>
	/// The offscreen marker: its icon and the arrow that turns toward what it tracks, kept a little
	/// inside the screen's edges, in front of the camera, on a collider that left clicks reach.
	/// </summary>
	private static GameObject OffscreenMarker()
	{
		Transform marker = Scene.Box(Scene.Child(Scene.Prefabs, "OffscreenMarker", Vector3.zero, typeof(OffscreenMarker)), 0, new Vector3(2f, 1f, 2f), false);
		OffscreenMarker component = marker.GetComponent<OffscreenMarker>();
		foreach (string margin in new[] { "topMargin", "bottomMargin", "leftMargin", "rightMargin" })
		{
			Scene.Set(component, margin, 16f);
		}
		Scene.Set(component, "camDist", 10f);
		Transform arrow = Scene.Child(marker, "ArrowContainer", Vector3.zero);
		Scene.Set(component, "arrowContainerTfm", arrow);
		Scene.Set(component, "arrowRnd", Scene.Child(arrow, "Arrow", Vector3.zero, typeof(MeshRenderer)).GetComponent<MeshRenderer>());
		return GamePrefab.Prefab(marker).gameObject;
	}

	private static Transform Template(Transform container, string name, string type, params TemplateTag[] tags)
	{
		GameObject holder = new GameObject(name);
		holder.transform.parent = container;
		Template template = new GameObject("Template").AddComponent<Template>();
		template.transform.parent = holder.transform;
		template.Type = type;
		template.Tags = tags.Concat(new[] { "DoorN", "DoorS", "DoorE", "DoorW" }.Select(door => new TemplateTag(TemplateTagCategory.Door, door))).ToArray();
		Transform content = new GameObject("Content").transform;
		content.parent = holder.transform;
		return content;
	}

	/// <summary>
	/// A room's floor, slots, lights, centre and door plugs.
	/// </summary>
	private static void RoomContent(Transform content)
	{
		// The floor stops short of the walls: the rooms meet at their doors only.
		Scene.Box(Scene.Child(content, "Floor", Vector3.zero, typeof(FloorTile)), GamePrefab.FloorLayer, new Vector3(0.8f, 0.1f, 0.8f), false).localScale = new Vector3(GamePrefab.RoomSize, 1f, GamePrefab.RoomSize);
		Scene.Child(content, "Center", Vector3.zero, typeof(RoomCenter));
		Scene.Box(Scene.Child(content, "MajorSlot", new Vector3(2f, 0f, 2f), typeof(MajorModuleSlot)), 0, Vector3.one, false);
		Scene.Box(Scene.Child(content, "MinorSlot", new Vector3(-2f, 0f, -2f), typeof(MinorModuleSlot)), 0, Vector3.one, false);
		Scene.Child(content, "DirtyLight", Vector3.up, typeof(Light), typeof(DirtyLight));
		Scene.Child(content, "CleanLight", Vector3.up, typeof(Light), typeof(CleanLight));
		Scene.Child(content, "LowLight", Vector3.up, typeof(Light), typeof(LowLight));
		foreach (string door in new[] { "DoorN", "DoorS", "DoorE", "DoorW" })
		{
			Scene.Set(Scene.Child(content, door, Vector3.zero, typeof(DoorPlug)).GetComponent<DoorPlug>(), "doorTag", door);
		}
		foreach (ModuleSlot slot in content.GetComponentsInChildren<ModuleSlot>(true))
		{
			Scene.Set(slot, "highlightPanelPfb", GamePrefab.slotHighlight);
		}
		foreach (MonoBehaviour behaviour in content.GetComponentsInChildren<MonoBehaviour>(true))
		{
			Scene.Wire(behaviour, 1);
		}
		// An empty slot loops its one clip.
		foreach (ModuleSlot slot in content.GetComponentsInChildren<ModuleSlot>(true))
		{
			Scene.Set(slot.GetComponentsInChildren<SpriteAnimationRuntime>(true)[0], "anims", new[] { GamePrefab.Anim("Slot") });
		}
	}

	private static GameObject RoomPrefab()
	{
		Transform room = Scene.Box(GamePrefab.Prefab("Room", typeof(Room), typeof(AudioEmitter)), GamePrefab.FloorLayer, Vector3.one, true);
		Room component = room.GetComponent<Room>();
		Scene.Set(component, "requestUniqueIDOnAwake", true);
		Transform crystalSlot = Scene.Box(GamePrefab.Prefab("CrystalSlot", typeof(CrystalModuleSlot)), 0, Vector3.one, false);
		Scene.Set(crystalSlot.GetComponent<CrystalModuleSlot>(), "highlightPanelPfb", GamePrefab.slotHighlight);
		Scene.Set(crystalSlot.GetComponentsInChildren<SpriteAnimationRuntime>(true)[0], "anims", new[] { GamePrefab.Anim("Open"), GamePrefab.Anim("Close") });
		Scene.Set(component, "crystalModuleSlotPfb", crystalSlot.gameObject);
		Scene.Set(component, "majorModulePfb", Scene.Box(GamePrefab.Prefab("MajorModule", typeof(MajorModule), typeof(Health), typeof(Attacker), typeof(ModuleAI), typeof(AudioEmitter), typeof(ModuleCursorTarget)), GamePrefab.MajorModuleLayer, Vector3.one, false).gameObject);
		Scene.Set(component, "minorModulePfb", Scene.Box(GamePrefab.Prefab("MinorModule", typeof(MinorModule), typeof(Health), typeof(Attacker), typeof(ModuleAI), typeof(AudioEmitter), typeof(ModuleCursorTarget)), GamePrefab.MinorModuleLayer, Vector3.one, false).gameObject);
		Transform vfx = GamePrefab.Prefab("PowerVFX", typeof(Seeker), typeof(Mover), typeof(RoomPowerVFX));
		// A particle effect: its mover plays no sprite.
		Scene.Set(vfx.GetComponent<Mover>(), "spriteAnim", null);
		Scene.Set(component, "powerVFXPfb", vfx.gameObject);
		Scene.Wire(component, 1);
		return room.gameObject;
	}

	/// <summary>
	/// A hero or mob prefab: the character with its mover, health, attacker and sprite, and a child
	/// room detector whose trigger contacts tell rooms it entered.
	/// </summary>
	private static GameObject Character(string name, int layer, params Type[] types)
	{
		Transform mover = GamePrefab.Prefab(name, new[] { typeof(Seeker), typeof(Mover), typeof(Health), typeof(Attacker), typeof(AudioEmitter), typeof(Rigidbody) }.Concat(types).ToArray());
		Scene.Box(mover, layer, new Vector3(1f, 2f, 1f), true);
		mover.GetComponent<Rigidbody>().isKinematic = true;
		// The sprite sits on a child: playing resets its local position each frame.
		SpriteAnimationRuntime sprite = Scene.Child(mover, "Sprite", Vector3.zero, typeof(SpriteAnimationRuntime)).GetComponent<SpriteAnimationRuntime>();
		Scene.Wire(sprite, 0);
		foreach (MonoBehaviour behaviour in mover.GetComponents<MonoBehaviour>())
		{
			foreach (System.Reflection.FieldInfo field in Scene.Fields(behaviour).Where(f => f.FieldType == typeof(SpriteAnimationRuntime)))
			{
				field.SetValue(behaviour, sprite);
			}
			Scene.Wire(behaviour, 1);
		}
		Scene.Set(mover.GetComponent<Mover>(), "approachDistance", 0.5f);
		Transform detector = Scene.Box(Scene.Child(mover, "RoomDetector", Vector3.zero, typeof(RoomDetector)), layer, new Vector3(0.5f, 2f, 0.5f), false);
		Scene.Set(detector.GetComponent<RoomDetector>(), "moverCpnt", mover.GetComponent<Mover>());
		return mover.gameObject;
	}

	/// <summary>
	/// A prefab with the components, its serialised references filled.
	/// </summary>
	private static Transform Prefab(string name, params Type[] types)
	{
		return GamePrefab.Prefab(Scene.Child(Scene.Prefabs, name, Vector3.zero, types));
	}

	private static Transform Prefab(Transform prefab)
	{
		Health health = prefab.GetComponent<Health>();
		Module module = prefab.GetComponent<Module>();
		if (module != null)
		{
			// Its attack, repair and operate targets sit on the module itself; heroes work at it from close by.
			Scene.Set(module, "repairingDist", 1.5f);
			// Construction goes on during a fight, faster.
			Scene.Set(module, "instantBuildSpeedMultiplier", 2f);
			if (module is MajorModule)
			{
				Scene.Set(module, "operatingDist", 1.5f);
			}
			AITargetType type = module is MajorModule ? AITargetType.MajorModule : AITargetType.MinorModule;
			foreach (AIInteraction interaction in module is MajorModule ? new[] { AIInteraction.Attack, AIInteraction.Repair, AIInteraction.Operate } : new[] { AIInteraction.Attack, AIInteraction.Repair })
			{
				ModuleAITarget target = prefab.gameObject.AddComponent<ModuleAITarget>();
				Scene.Set(target, "type", type);
				Scene.Set(target, "interaction", interaction);
				Scene.Set(target, "uniqueActor", interaction != AIInteraction.Attack);
				Scene.Set(module, interaction.ToString().ToLowerInvariant() + "TargetCpnt", target);
			}
		}
		if (prefab.GetComponent<Attacker>() != null)
		{
			Scene.Set(prefab.GetComponent<Attacker>(), "projectilePfb", GamePrefab.projectile);
		}
		if (health != null)
		{
			Transform bar = Scene.Child(prefab, "HealthBar", Vector3.up * 2f);
			Scene.Set(health, "healthBarContainer", bar);
			Scene.Set(health, "healthBarScaler", Scene.Child(bar, "Scaler", Vector3.zero));
			// Outside fights, heroes heal and repaired modules mend at this many hp a second.
			Scene.Set(health, "instantHealSpeed", 1f);
		}
		if (prefab.GetComponent<CursorTarget>() != null)
		{
			// Art: a blank placeholder.
			Scene.Set(prefab.GetComponent<CursorTarget>(), "hoverCursorTexture", new Texture2D(32, 32));
		}
		foreach (MonoBehaviour behaviour in prefab.GetComponents<MonoBehaviour>())
		{
			Scene.Wire(behaviour, 2);
		}
		return prefab;
	}
}
