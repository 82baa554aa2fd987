using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.View;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The game scene of a dungeon level, as the scene and its prefabs would hold it: the boot managers
	/// with the game's data, the gui panels the dungeon talks to, the room templates (a 3x3 pack of rooms
	/// joined by doors, the middle one the start room), the door, hero, mob and module prefabs, and the
	/// pathfinding object. Create(seed) generates level 1 and answers the dungeon once the first heroes
	/// stand in the start room; RunUntil runs frames until a condition holds.
	/// </summary>
	internal static class DungeonScene
	{
		public const int FloorLayer = 8;
		public const int DoorLayer = 9;
		public const int HeroLayer = 10;
		public const float RoomSize = 10f;

		private static readonly string[] AnimNames = { "Idle", "Run", "Action", "Hurt", "Death" };
		private static readonly string[] ModuleAnimNames = { "Base", "BaseAppear", "BaseBroken", "Module", "ModuleAppear", "ModuleBroken", "Building", "ModuleOpen", "ModuleClose" };

		private static Transform prefabs;

		private static GameObject projectile;

		private static GameObject slotHighlight;

		private static readonly Dictionary<Type, Component> singletons = new Dictionary<Type, Component>();

		/// <summary>
		/// beforeStart runs on the cleared scene before the dungeon wakes (e.g. to set the level or a save to load).
		/// </summary>
		public static Dungeon Create(int seed, Action beforeStart = null, params Type[] managers)
		{
			Dungeon dungeon = DungeonScene.Build(seed, beforeStart, managers);
			dungeon.StartDungeon();
			DungeonScene.RunUntil(() => Hero.ActiveRecruitedHeroes.Count > 0 && Hero.ActiveRecruitedHeroes.All(hero => hero.IsUsable));
			return dungeon;
		}

		/// <summary>
		/// The scene with its dungeon not started; the managers join the boot ones (a GameControlManager
		/// stands in for the faked game control service).
		/// </summary>
		public static Dungeon Build(int seed, Action beforeStart, params Type[] managers)
		{
			GameObject root = ViewScene.Create(new[] { typeof(RuntimeManager), typeof(AudioManager), typeof(GameEventManager), typeof(GuiManager), typeof(Cyrotor.Unity.Localization.LocalizationManager) }.Concat(managers).ToArray());
			Host.DataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Data");
			root.GetComponent<RuntimeManager>().Configuration = new string[] { "Dungeons" };
			root.GetComponent<AudioManager>().ProjectFilePath = System.IO.Path.Combine(AppContext.BaseDirectory, "Public", "Audio", "Master.txt");
			ViewScene.Fake<ICameraService>();
			ViewScene.Fake<IViewService>();
			ViewScene.Fake<IGameCameraService>();
			ViewScene.Fake<IInputService>();
			if (!managers.Contains(typeof(GameControlManager)))
			{
				ViewScene.Fake<IGameControlService>();
			}
			ViewScene.Fake<Cyrotor.Unity.Steam.ISteamService>();
			ViewScene.Start(root);
			DungeonScene.RunUntil(() => Services.GetService<IGuiService>() != null && Services.GetService<IAudioLayeredMusicService>() != null && Services.GetService<Cyrotor.Unity.Localization.ILocalizationService>() != null && Databases.GetDatabase<DungeonLevelConfig>(false) != null);
			// As the gui scene's load does.
			AgeLocalizer.Instance = new Cyrotor.Unity.Gui.Proxies.GuiLocalizationProxy();
			new GameObject("Gui").AddComponent<AgeManager>();
			Hero.ActiveRecruitedHeroes.Clear();
			Door.OpenedDoorIDsHistory.Clear();
			Mob.ActiveMobs.Clear();
			UniqueIDManager.ClearDB();
			Dungeon.ResetGame();
			Dungeon.LoadSavedGame = false;
			beforeStart?.Invoke();
			foreach (HeroConfig hero in Databases.GetDatabase<HeroConfig>().GetValues())
			{
				DungeonScene.RegisterAnims(hero.SpriteAnimationsPath);
			}
			foreach (MobClassConfig mob in Databases.GetDatabase<MobClassConfig>().GetValues())
			{
				DungeonScene.RegisterAnims("SpriteAnimations/Mob/" + mob.Name.ToString().Replace("Mob_", string.Empty));
			}
			DungeonScene.RegisterAnims("SpriteAnimations/MajorModule/Default", DungeonScene.ModuleAnimNames);
			DungeonScene.RegisterAnims("SpriteAnimations/MinorModule/Default", DungeonScene.ModuleAnimNames);

			DungeonScene.prefabs = new GameObject("Prefabs").transform;
			DungeonScene.prefabs.gameObject.SetActive(false);
			DungeonScene.singletons.Clear();
			DungeonScene.projectile = DungeonScene.Prefab("Projectile", typeof(AttackProjectile)).gameObject;
			ViewScene.Set(DungeonScene.projectile.GetComponent<AttackProjectile>(), "hitDistance", 0.5f);
			DungeonScene.slotHighlight = DungeonScene.Prefab("SlotHighlight", typeof(AgeTransform), typeof(GamePositionSync), typeof(ModuleSlotHighlightPanel)).gameObject;
			DungeonScene.Panel<HeroListPanel>(panel => ViewScene.Set(panel, "heroPanelPrefab", DungeonScene.Prefab("HeroPanel", typeof(AgeTransform), typeof(AgeControlToggle), typeof(HeroPanel))));
			DungeonScene.Panel<NotificationPanel>(null);
			DungeonScene.Panel<EventPanel>(null);
			DungeonScene.Panel<TutorialPanel>(null);
			DungeonScene.Panel<EndLevelPanel>(null);
			DungeonScene.Panel<EndLevelScreen>(panel => ViewScene.Set(panel, "endLevelPanel", SingletonManager.Get<EndLevelPanel>()));
			DungeonScene.Panel<GameOverPanel>(null);
			DungeonScene.Panel<VictoryPanel>(null);
			// The end panels wait hidden, as the gui scene's load leaves them.
			foreach (Cyrotor.Unity.Gui.GuiPanel panel in new Cyrotor.Unity.Gui.GuiPanel[] { SingletonManager.Get<EndLevelPanel>(), SingletonManager.Get<EndLevelScreen>(), SingletonManager.Get<GameOverPanel>(), SingletonManager.Get<VictoryPanel>() })
			{
				typeof(Cyrotor.Unity.Gui.GuiPanel).GetProperty("IsVisible").SetValue(panel, false);
			}
			DungeonScene.Panel<DustBarPanel>(null);
			DungeonScene.Panel<ConstructionPanel>(panel =>
			{
				ViewScene.Set(panel, "constructionCategories", Enumerable.Range(0, 4).Select(index => DungeonScene.Child(panel.transform.parent, "Category" + index, Vector3.zero, typeof(AgeTransform), typeof(AgeControlToggle), typeof(ConstructionCategoryPanel)).GetComponent<AgeControlToggle>()).ToArray());
				Transform option = DungeonScene.Prefab("ConstructionOption", typeof(AgeTransform), typeof(AgeControlToggle), typeof(ConstructibleModulePanel));
				ViewScene.Set(option.GetComponent<ConstructibleModulePanel>(), "toggle", option.GetComponent<AgeControlToggle>());
				ViewScene.Set(panel, "constructionOptionPrefab", option);
				Array.ForEach(panel.transform.parent.GetComponentsInChildren<ConstructionCategoryPanel>(), category => DungeonScene.Wire(category, 1));
			});
			// As the main game screen's load does for the panels that answer the game's calls.
			SingletonManager.Get<ConstructionPanel>().Load();
			SingletonManager.Get<DustBarPanel>().Load();
			DungeonScene.Panel<MainGameScreen>(panel => ViewScene.Set(panel, "fidsLootFeedbackPfb", DungeonScene.Prefab("FIDSLootFeedback", typeof(AgeTransform), typeof(GamePositionSync), typeof(FIDSLootFeedbackPanel)).gameObject));

			GameObject astar = new GameObject("AstarPath");
			AstarPath astarPath = astar.AddComponent<AstarPath>();
			Pathfinding.GridGraph grid = (Pathfinding.GridGraph)astarPath.graphs[0];
			grid.walkableLayers = 1 << DungeonScene.FloorLayer;
			grid.obstacleLayers = 1 << DungeonScene.DoorLayer;

			Transform templates = DungeonScene.Templates();
			Dungeon dungeon = DungeonScene.Singleton<Dungeon>("Dungeon", gameObject =>
			{
				Dungeon component = gameObject.AddComponent<Dungeon>();
				ViewScene.Set(component, "containerScale", Vector3.one);
				ViewScene.Set(component, "tileSize", new Vector3(2f, 1f, 2f));
				ViewScene.Set(component, "powerPulsePeriod", 1000f);
				ViewScene.Set(component, "heroPfb", DungeonScene.Character("Hero", DungeonScene.HeroLayer, typeof(Hero), typeof(HeroAI), typeof(MovableAITarget)));
				GameObject mob = DungeonScene.Character("Mob", 0, typeof(Mob), typeof(MobAI), typeof(MovableAITarget));
				ViewScene.Set(mob.GetComponent<Mob>(), "dustLootPfb", DungeonScene.Prefab("DustLoot", typeof(AudioEmitter), typeof(MobDustLoot)).gameObject);
				ViewScene.Set(component, "mobPfb", mob);
				ViewScene.Set(component, "itemPfb", DungeonScene.Prefab("Item", typeof(ItemHero), typeof(ItemAITarget), typeof(AudioEmitter)).gameObject);
				ViewScene.Set(component, "offscreenMarkerPfb", DungeonScene.Prefab("OffscreenMarker", typeof(OffscreenMarker)).gameObject);
			});
			DungeonScene.Singleton<DungeonGenerator2>("DungeonGenerator", gameObject =>
			{
				DungeonGenerator2 generator = gameObject.AddComponent<DungeonGenerator2>();
				ViewScene.Set(generator, "randomSeed", seed);
				ViewScene.Set(generator, "templateDBContainerTfm", templates);
				ViewScene.Set(generator, "initSlotType", "Pack");
				ViewScene.Set(generator, "slotPfb", DungeonScene.Prefab("Slot", typeof(TemplateSlot)).gameObject);
				ViewScene.Set(generator, "doorPfb", DungeonScene.Box(DungeonScene.Prefab("Door", typeof(Door)), DungeonScene.DoorLayer, new Vector3(3f, 3f, 3f), false).gameObject);
				ViewScene.Set(generator, "doorStepPfb", DungeonScene.Box(DungeonScene.Prefab("DoorStep", typeof(DoorStep)), DungeonScene.FloorLayer, new Vector3(3f, 0.2f, 3f), false).gameObject);
				ViewScene.Set(generator, "lightBlockerPfb", DungeonScene.Prefab("LightBlocker").gameObject);
			});

			// A new game's generation replays the seed kept in the generator.
			DungeonGenerator2 dungeonGenerator = SingletonManager.Get<DungeonGenerator2>();
			dungeonGenerator.OnGenerationComplete += () => ViewScene.Set(dungeonGenerator, "randomSeed", seed);
			UnityEngine.Random.seed = seed;
			return dungeon;
		}

		/// <summary>
		/// Runs frames until the condition holds; fails after maxFrames.
		/// </summary>
		public static void RunUntil(Func<bool> condition, int maxFrames = 600)
		{
			for (int frame = 0; !condition(); frame++)
			{
				Assert.True(frame < maxFrames, "The condition did not hold within " + maxFrames + " frames.");
				Host.RunFrame();
			}
		}

		/// <summary>
		/// The opened rooms of the level.
		/// </summary>
		public static Room[] OpenRooms()
		{
			return UnityEngine.Object.FindObjectsOfType<Room>().Where(room => room.IsVisible).ToArray();
		}

		/// <summary>
		/// A closed door of the start room and the room behind it.
		/// </summary>
		public static Door StartDoor(Dungeon dungeon, out Room behind)
		{
			Door door = UnityEngine.Object.FindObjectsOfType<Door>().First(d => d.Room1 == dungeon.StartRoom || d.Room2 == dungeon.StartRoom);
			behind = door.Room1 == dungeon.StartRoom ? door.Room2 : door.Room1;
			return door;
		}

		private static void RegisterAnims(string path, params string[] names)
		{
			foreach (string name in names.Length > 0 ? names : DungeonScene.AnimNames)
			{
				SpriteAnimation anim = ScriptableObject.CreateInstance<SpriteAnimation>();
				anim.name = name;
				anim.Config = new SpriteAnimationConfig { FrameRate = 10f, FrameCount = 1, TileWidth = 32, TileHeight = 32, FrameTimings = new FrameTiming[0], FrameEvents = new FrameEvent[0] };
				Host.RegisterResource(path + "/" + name, anim);
			}
		}

		/// <summary>
		/// The template tree: the "Pack" template lays a 3x3 grid of "Room" slots, the middle one asking
		/// for the start room; each room template opens a door hot spot on each side.
		/// </summary>
		private static Transform Templates()
		{
			float half = DungeonScene.RoomSize / 2f;
			TemplateHotSpot[] hotSpots =
			{
				new TemplateHotSpot { RelPosition = new Vector3(0f, 0f, half), AutoTag = "DoorN" },
				new TemplateHotSpot { RelPosition = new Vector3(0f, 0f, -half), AutoTag = "DoorS" },
				new TemplateHotSpot { RelPosition = new Vector3(half, 0f, 0f), AutoTag = "DoorE" },
				new TemplateHotSpot { RelPosition = new Vector3(-half, 0f, 0f), AutoTag = "DoorW" },
			};
			DungeonScene.Singleton<TemplateManager>("TemplateManager", gameObject => ViewScene.Set(gameObject.AddComponent<TemplateManager>(), "templateTypes", new[]
			{
				new TemplateTypeData { Name = "Pack", Size = new Vector3(3f, 1f, 3f) * DungeonScene.RoomSize, HotSpots = new TemplateHotSpot[0] },
				new TemplateTypeData { Name = "Room", Size = new Vector3(DungeonScene.RoomSize, 4f, DungeonScene.RoomSize), HotSpots = hotSpots, SpecificPfb = DungeonScene.RoomPrefab() },
			}));

			Transform container = new GameObject("Templates").transform;
			container.gameObject.SetActive(false);
			Transform pack = DungeonScene.Template(container, "Pack", "Pack");
			for (int x = -1; x <= 1; x++)
			{
				for (int z = -1; z <= 1; z++)
				{
					TemplateSlot slot = new GameObject("Slot").AddComponent<TemplateSlot>();
					slot.transform.parent = pack;
					slot.transform.localPosition = new Vector3(x, 0f, z) * DungeonScene.RoomSize;
					slot.Type = "Room";
					slot.MandatoryTags = new[] { new TemplateTag(TemplateTagCategory.Room, x == 0 && z == 0 ? "StartRoom" : "Default") };
					slot.ForbiddenTags = slot.RecursiveMandatoryTags = slot.RecursiveForbiddenTags = new TemplateTag[0];
				}
			}
			foreach (string room in new[] { "StartRoom", "Hall", "Cave" })
			{
				DungeonScene.RoomContent(DungeonScene.Template(container, room, "Room", new TemplateTag(TemplateTagCategory.Room, room == "StartRoom" ? room : "Default")));
			}
			return container;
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
			DungeonScene.Child(content, "Floor", Vector3.zero, typeof(FloorTile)).localScale = new Vector3(DungeonScene.RoomSize, 1f, DungeonScene.RoomSize);
			DungeonScene.Child(content, "Center", Vector3.zero, typeof(RoomCenter));
			DungeonScene.Box(DungeonScene.Child(content, "MajorSlot", new Vector3(2f, 0f, 2f), typeof(MajorModuleSlot)), 0, Vector3.one, false);
			DungeonScene.Box(DungeonScene.Child(content, "MinorSlot", new Vector3(-2f, 0f, -2f), typeof(MinorModuleSlot)), 0, Vector3.one, false);
			DungeonScene.Child(content, "DirtyLight", Vector3.up, typeof(Light), typeof(DirtyLight));
			DungeonScene.Child(content, "CleanLight", Vector3.up, typeof(Light), typeof(CleanLight));
			DungeonScene.Child(content, "LowLight", Vector3.up, typeof(Light), typeof(LowLight));
			foreach (string door in new[] { "DoorN", "DoorS", "DoorE", "DoorW" })
			{
				ViewScene.Set(DungeonScene.Child(content, door, Vector3.zero, typeof(DoorPlug)).GetComponent<DoorPlug>(), "doorTag", door);
			}
			foreach (ModuleSlot slot in content.GetComponentsInChildren<ModuleSlot>(true))
			{
				ViewScene.Set(slot, "highlightPanelPfb", DungeonScene.slotHighlight);
			}
			foreach (MonoBehaviour behaviour in content.GetComponentsInChildren<MonoBehaviour>(true))
			{
				DungeonScene.Wire(behaviour, 1);
			}
		}

		private static GameObject RoomPrefab()
		{
			Transform room = DungeonScene.Box(DungeonScene.Prefab("Room", typeof(Room), typeof(AudioEmitter)), DungeonScene.FloorLayer, Vector3.one, true);
			Room component = room.GetComponent<Room>();
			ViewScene.Set(component, "requestUniqueIDOnAwake", true);
			Transform crystalSlot = DungeonScene.Box(DungeonScene.Prefab("CrystalSlot", typeof(CrystalModuleSlot)), 0, Vector3.one, false);
			ViewScene.Set(crystalSlot.GetComponent<CrystalModuleSlot>(), "highlightPanelPfb", DungeonScene.slotHighlight);
			ViewScene.Set(component, "crystalModuleSlotPfb", crystalSlot.gameObject);
			ViewScene.Set(component, "majorModulePfb", DungeonScene.Prefab("MajorModule", typeof(MajorModule), typeof(Health), typeof(Attacker), typeof(ModuleAI), typeof(AudioEmitter)).gameObject);
			ViewScene.Set(component, "minorModulePfb", DungeonScene.Prefab("MinorModule", typeof(MinorModule), typeof(Health), typeof(Attacker), typeof(ModuleAI), typeof(AudioEmitter)).gameObject);
			Transform vfx = DungeonScene.Prefab("PowerVFX", typeof(Seeker), typeof(Mover), typeof(RoomPowerVFX));
			// A particle effect: its mover plays no sprite.
			ViewScene.Set(vfx.GetComponent<Mover>(), "spriteAnim", null);
			ViewScene.Set(component, "powerVFXPfb", vfx.gameObject);
			DungeonScene.Wire(component, 1);
			return room.gameObject;
		}

		/// <summary>
		/// A hero or mob prefab: the character with its mover, health, attacker and sprite, and a child
		/// room detector whose trigger contacts tell rooms it entered.
		/// </summary>
		private static GameObject Character(string name, int layer, params Type[] types)
		{
			Transform mover = DungeonScene.Prefab(name, new[] { typeof(Seeker), typeof(Mover), typeof(Health), typeof(Attacker), typeof(AudioEmitter), typeof(Rigidbody) }.Concat(types).ToArray());
			mover.gameObject.layer = layer;
			mover.GetComponent<Rigidbody>().isKinematic = true;
			// The sprite sits on a child: playing resets its local position each frame.
			SpriteAnimationRuntime sprite = DungeonScene.Child(mover, "Sprite", Vector3.zero, typeof(SpriteAnimationRuntime)).GetComponent<SpriteAnimationRuntime>();
			DungeonScene.Wire(sprite, 0);
			foreach (MonoBehaviour behaviour in mover.GetComponents<MonoBehaviour>())
			{
				foreach (FieldInfo field in DungeonScene.Fields(behaviour).Where(f => f.FieldType == typeof(SpriteAnimationRuntime)))
				{
					field.SetValue(behaviour, sprite);
				}
				DungeonScene.Wire(behaviour, 1);
			}
			ViewScene.Set(mover.GetComponent<Mover>(), "approachDistance", 0.5f);
			Transform detector = DungeonScene.Box(DungeonScene.Child(mover, "RoomDetector", Vector3.zero, typeof(RoomDetector)), layer, new Vector3(0.5f, 2f, 0.5f), false);
			ViewScene.Set(detector.GetComponent<RoomDetector>(), "moverCpnt", mover.GetComponent<Mover>());
			return mover.gameObject;
		}

		/// <summary>
		/// An inactive-parented prefab with the components, its serialised references filled.
		/// </summary>
		private static Transform Prefab(string name, params Type[] types)
		{
			Transform prefab = DungeonScene.Child(DungeonScene.prefabs, name, Vector3.zero, types);
			Health health = prefab.GetComponent<Health>();
			Module module = prefab.GetComponent<Module>();
			if (module != null)
			{
				// Its attack, repair and operate targets sit on the module itself; heroes work at it from close by.
				ViewScene.Set(module, "repairingDist", 1.5f);
				if (module is MajorModule)
				{
					ViewScene.Set(module, "operatingDist", 1.5f);
				}
				AITargetType type = module is MajorModule ? AITargetType.MajorModule : AITargetType.MinorModule;
				foreach (AIInteraction interaction in module is MajorModule ? new[] { AIInteraction.Attack, AIInteraction.Repair, AIInteraction.Operate } : new[] { AIInteraction.Attack, AIInteraction.Repair })
				{
					ModuleAITarget target = prefab.gameObject.AddComponent<ModuleAITarget>();
					ViewScene.Set(target, "type", type);
					ViewScene.Set(target, "interaction", interaction);
					ViewScene.Set(target, "uniqueActor", interaction != AIInteraction.Attack);
					ViewScene.Set(module, interaction.ToString().ToLowerInvariant() + "TargetCpnt", target);
				}
			}
			if (prefab.GetComponent<Attacker>() != null)
			{
				ViewScene.Set(prefab.GetComponent<Attacker>(), "projectilePfb", DungeonScene.projectile);
			}
			if (health != null)
			{
				Transform bar = DungeonScene.Child(prefab, "HealthBar", Vector3.up * 2f);
				ViewScene.Set(health, "healthBarContainer", bar);
				ViewScene.Set(health, "healthBarScaler", DungeonScene.Child(bar, "Scaler", Vector3.zero));
			}
			foreach (MonoBehaviour behaviour in prefab.GetComponents<MonoBehaviour>())
			{
				DungeonScene.Wire(behaviour, 2);
			}
			return prefab;
		}

		private static Transform Child(Transform parent, string name, Vector3 position, params Type[] types)
		{
			GameObject gameObject = new GameObject(name);
			gameObject.transform.parent = parent;
			gameObject.transform.localPosition = position;
			foreach (Type type in types)
			{
				gameObject.AddComponent(type);
			}
			return gameObject.transform;
		}

		private static Transform Box(Transform transform, int layer, Vector3 size, bool isTrigger)
		{
			BoxCollider box = transform.gameObject.AddComponent<BoxCollider>();
			box.size = size;
			box.center = new Vector3(0f, size.y / 2f, 0f);
			box.isTrigger = isTrigger;
			transform.gameObject.layer = layer;
			return transform;
		}

		/// <summary>
		/// A panel or singleton woken with its references filled, registered as its type's singleton.
		/// </summary>
		public static void Panel<T>(Action<T> preset) where T : Component
		{
			GameObject screen = new GameObject(typeof(T).Name + "Screen");
			DungeonScene.Singleton<T>(typeof(T).Name, gameObject =>
			{
				gameObject.transform.parent = screen.transform;
				gameObject.AddComponent<AgeTransform>();
				gameObject.AddComponent<AgeModifierAlpha>();
				T panel = gameObject.AddComponent<T>();
				if (preset != null)
				{
					preset(panel);
				}
			});
		}

		private static T Singleton<T>(string name, Action<GameObject> build) where T : Component
		{
			GameObject gameObject = new GameObject(name);
			gameObject.SetActive(false);
			build(gameObject);
			foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
			{
				DungeonScene.Wire(behaviour, 2);
			}
			gameObject.SetActive(true);
			T singleton = gameObject.GetComponent<T>();
			DungeonScene.singletons[singleton.GetType()] = singleton;
			return singleton;
		}

		private static bool InPrefab(Transform transform)
		{
			return transform != null && (transform == DungeonScene.prefabs || DungeonScene.InPrefab(transform.parent));
		}

		private static FieldInfo[] Fields(MonoBehaviour behaviour)
		{
			List<FieldInfo> fields = new List<FieldInfo>();
			for (Type type = behaviour.GetType(); type.Assembly == typeof(Dungeon).Assembly; type = type.BaseType)
			{
				fields.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(field => field.IsPublic || field.IsDefined(typeof(SerializeField), false)));
			}
			return fields.ToArray();
		}

		/// <summary>
		/// Fills the game component's empty serialised references as the scene's objects would: arrays
		/// empty, and a component of the field's type on a child object (a gui element for gui types).
		/// Prefab references, managers, singletons and optional renderers are left to the caller.
		/// </summary>
		internal static void Wire(MonoBehaviour behaviour, int depth)
		{
			foreach (FieldInfo field in DungeonScene.Fields(behaviour))
			{
				Type type = field.FieldType;
				Component singleton;
				if (field.GetValue(behaviour) != null)
				{
					continue;
				}
				if (DungeonScene.singletons.TryGetValue(type, out singleton))
				{
					field.SetValue(behaviour, singleton);
				}
				else if (type.IsArray)
				{
					field.SetValue(behaviour, Array.CreateInstance(type.GetElementType(), 0));
				}
				else if (depth > 0 && typeof(Component).IsAssignableFrom(type) && type != typeof(Renderer) && !type.IsAbstract && !typeof(IService).IsAssignableFrom(type)
					&& !typeof(SingletonMonoBehaviour).IsAssignableFrom(type) && !typeof(SingletonSimMonoBehaviour).IsAssignableFrom(type))
				{
					// A panel's own children are its table items: its elements hang beside it.
					GameObject child = new GameObject(field.Name);
					child.transform.parent = behaviour is GuiPanel && !DungeonScene.InPrefab(behaviour.transform) ? behaviour.transform.parent : behaviour.transform;
					if (type.Assembly == typeof(AgeTransform).Assembly || typeof(GuiPanel).IsAssignableFrom(type))
					{
						child.AddComponent<AgeTransform>();
					}
					Component component = child.GetComponent(type) ?? (type == typeof(Transform) ? child.transform : child.AddComponent(type));
					field.SetValue(behaviour, component);
					foreach (MonoBehaviour nested in child.GetComponents<MonoBehaviour>())
					{
						DungeonScene.Wire(nested, depth - 1);
					}
				}
			}
		}
	}
}
