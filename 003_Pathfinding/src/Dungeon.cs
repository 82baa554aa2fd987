/*
 * Runs one dungeon level as a singleton simulation object. It owns the food, industry, science and
 * dust stocks and the lists of opened and powered rooms, and it turns room openings into random
 * events such as mob spawns, items, heroes, merchants, exits and mob waves. StartDungeon either
 * loads a save or starts a level, asks DungeonGenerator2 to build the map, and finishes in
 * StartDungeonPostDungeonGeneration once generation reports completion. Dust is both crystal
 * health and the budget for powered rooms, so any dust change can unpower rooms or end the game.
 * Static state (NextLevel, LoadSavedGame, the hero name pool and levelPersistentData) carries data
 * across levels, while SaveGameData and LoadSavedGameData write and replay an XML snapshot kept in
 * an archive file under the user directory.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.View;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Localization;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Audio;
using System;

/// <summary>
/// Level is copied from the static NextLevel in Awake, and GetLevelConfig caches the config for
/// that level on first use. NextLevel must therefore be set before this object wakes.
/// </summary>
public class Dungeon : SingletonSimMonoBehaviour
{
	public delegate void TurnChangedEventHandler();
	public delegate void FIDSChangedEventHandler();
	public delegate void RoomPoweredEventHandler(Room room, bool powered);
	public delegate void CrystalStateChangedEventHandler(CrystalState state);
	/// <summary>
	/// Raised only through NotifyRoomPowered; listeners receive the room and whether it is now
	/// powered.
	/// </summary>
	public event RoomPoweredEventHandler OnRoomPowered;
	/// <summary>
	/// Raised by NotifyCrystalStateChanged after CurrentCrystalState has been updated, so handlers
	/// that read CurrentCrystalState see the new value.
	/// </summary>
	public event CrystalStateChangedEventHandler OnCrystalStateChanged;

	/// <summary>
	/// Static so it outlives this instance. SaveLevelPersistentData fills it at the end of a level,
	/// and LoadLevelPersistentData reads it when a new game starts on a level above 1.
	/// </summary>
	private static DungeonLevelPersistentData levelPersistentData;

	//	Configurable fields

	[SerializeField] private Transform staticContainer;
	[SerializeField] private Transform dynamicContainer;
	[SerializeField] private Vector3 containerScale;
	[SerializeField] private Vector3 tileSize;
	[SerializeField] private GameObject mobPfb;
	[SerializeField] private GameObject heroPfb;
	[SerializeField] private GameObject itemPfb;
	[SerializeField] private GameObject npcPfb;
	[SerializeField] private GameObject dustLootPfb;
	/// <summary>
	/// Seconds waited after each positive income payment in ApplyFIDSIncome, except the last one
	/// (dust).
	/// </summary>
	[SerializeField] private float fidsIncomeDelay;
	/// <summary>
	/// Seconds TriggerEvents waits after a non-exclusive room event before it rolls a dungeon
	/// event.
	/// </summary>
	[SerializeField] private float dungeonEventDelay;
	/// <summary>
	/// Interval of the repeating PlayPowerPulse call, also used as its first delay.
	/// </summary>
	[SerializeField] private float powerPulsePeriod;
	/// <summary>
	/// Upper bound on live RoomPowerVFX instances; PlayPowerPulse spawns none once
	/// RoomPowerVFX.VFXCount reaches it.
	/// </summary>
	[SerializeField] private int maxPowerPulseVFXCount;
	[SerializeField] private GameObject powerPulseVFXPfb;
	/// <summary>
	/// Type-to-prefab table searched by GetItemPrefab; itemPfb is used when no entry matches.
	/// </summary>
	[SerializeField] private ItemConfig.ItemConfigPrefab[] itemsPfb;
	/// <summary>
	/// Type-to-prefab table searched by GetNPCPrefab; npcPfb is used when no entry matches.
	/// </summary>
	[SerializeField] private NPCConfig.NPCConfigPrefab[] npcsPfb;
	[SerializeField] private float gameOverToMainMenuDelay;
	[SerializeField] private GameObject offscreenMarkerPfb;
	[SerializeField] private SpriteAnimation waveIconAnim;
	[SerializeField] private float waveMarkerDisplayDuration;
	[SerializeField] private SpriteAnimation crystalIconAnim;
	[SerializeField] private SpriteAnimation exitIconAnim;
	[SerializeField] private Animation ambiantLightCrystalPhaseAnim;
	[SerializeField] private float vistoryScreenDisplayDelay;
	[SerializeField] private float gameOverScreenDisplayDelay;
	[SerializeField] private float gameStartTutorialDelay;
	[SerializeField] private bool destroyGameSaveFileInEditor;
	/// <summary>
	/// Score weight per opened door, used by GetScore.
	/// </summary>
	[SerializeField] private float openedDoorScoreBonus;
	/// <summary>
	/// Score weight per killed mob, used by GetScore.
	/// </summary>
	[SerializeField] private float mobKilledScoreBonus;

	/// <summary>
	/// Registry key whose empty value means the start tutorial has not been shown yet.
	/// StartDungeonPostDungeonGeneration shows the tutorial once and then stores a value under this
	/// key.
	/// </summary>
	private readonly StaticString registryTutorialAlreadyDisplayedKey = (StaticString) "Options/Misc/TutorialAlreadyDisplayed";
	/// <summary>
	/// Names of hero configs still available for new heroes. It is rebuilt from the hero database
	/// on level 1, saved and restored with a game, and added to through AddToHeroConfigPool.
	/// </summary>
	public static List<StaticString> HeroConfigNamePool { get; set; }
	/// <summary>
	/// Level to build next; Awake copies it into Level.
	/// </summary>
	public static int NextLevel { get; set; }
	/// <summary>
	/// When true, StartDungeon and its follow-up load the level from the save file instead of
	/// creating a new one.
	/// </summary>
	public static bool LoadSavedGame { get; set; }

	/// <summary>
	/// Lazy cache filled by GetLevelConfig; only a non-null lookup result stays cached.
	/// </summary>
	private DungeonLevelConfig cachedConfig;
	/// <summary>
	/// Set by ScaleElements. It decides whether AddStaticElementForScaling and
	/// AddDynamicElementForScaling must restore a child's local scale after reparenting.
	/// </summary>
	private bool isContainerScaled;
	/// <summary>
	/// Running sum of dust granted by room dust loot this level. It is passed back into
	/// DustLootConfig.GetValue, so later loot can depend on how much was already given.
	/// </summary>
	private int totalDustLootAmount;
	private IGameEventService gameEventManager;
	/// <summary>
	/// Holds the loaded save between StartDungeon and StartDungeonPostDungeonGeneration, which
	/// clears it after use.
	/// </summary>
	private GameSaveData gameSaveData;

	/// <summary>
	/// Switched between Action and Strategy by UpdateGameMode.
	/// </summary>
	public GameMode CurrentGameMode { get; private set; }

	public Vector3 ContainerScale
	{
		get { return containerScale; }
	}

	/// <summary>
	/// List of rooms that got unpowered this crystal phase turn. They will need to be repowered for next phase turn
	/// </summary>
	public List<Room> CrystalPhaseNextTurnUnpoweredRooms { get; set; }

	public bool IsGameOver { get; private set; }

	public int Level { get; private set; }
	public int Turn { get; private set; }
	public float FoodStock { get; private set; }
	public float IndustryStock { get; private set; }
	/// <summary>
	/// Dust is both currency and crystal health. GetCrystalHealth scales it, AddDust clamps it
	/// between 0 and GetMaxDustStock, and its level caps how many rooms may stay powered.
	/// </summary>
	public float DustStock { get; private set; }
	public float ScienceStock { get; private set; }

	public Inventory GeneralInventory { get; private set; }

	public int OpenRoomsCount
	{
		get { return openedRooms.Count; }
	}

	public DungeonStatistics Statistics { get; private set; }

	/// <summary>
	/// Rooms whose power was accepted by ConsumeDustToPowerRoom. The start room powers for free and
	/// is never added here.
	/// </summary>
	private List<Room> poweredRooms = new List<Room>();
	/// <summary>
	/// Every room passed to AddOpenedRoom. It is the candidate pool for directional room selection
	/// and for wave spawns, and the wave spawners shuffle it in place.
	/// </summary>
	private List<Room> openedRooms = new List<Room>();

	public Transform StaticContainer
	{
		get { return staticContainer; }
	}

	/// <summary>
	/// Time.time at level start. On load it is shifted back by the saved level time, so Time.time -
	/// GameStartTime continues from where the save left off.
	/// </summary>
	public float GameStartTime { get; private set; }

	/// <summary>
	/// Crystal transform used to aim the camera when dust runs out and to place the crystal
	/// offscreen marker; updated through UpdateCrystalTfm.
	/// </summary>
	Transform crystalTfm;
	/// <summary>
	/// Kept so that UpdateCrystalTfm can retarget the marker when the crystal moves.
	/// </summary>
	OffscreenMarker crystalMarker;
	/// <summary>
	/// Handle of the crystal-quest music started in OnCrystalUnplugged; it is stopped in
	/// OnCrystalPlugged and keyed off on victory.
	/// </summary>
	LayeredEvent musicCrystalQuest;

	#region Exit Wave Spawn

	/// <summary>
	/// Starts the exit-wave cycle. The first SpawnExitWave runs at once (delay 0) and then repeats
	/// every ExitWaveConfig.Delay seconds until OnCrystalPlugged cancels it.
	/// </summary>
	public void OnCrystalUnplugged()
	{
		InvokeRepeating("SpawnExitWave", 0f, GetLevelConfig().ExitWaveConfig.Delay);
		ambiantLightCrystalPhaseAnim.Play("CrystalPhase");

		IAudioLayeredMusicService audioMusicService = Services.GetService<IAudioLayeredMusicService>();
		// The returned handle is stored so that the same music can be stopped or keyed off later.
		musicCrystalQuest = audioMusicService.PlayLayeredMusic((StaticString) "MusicCrystalQuest", (StaticString) "MusicCrystalQuest", 1);

		NotifyCrystalStateChanged(CrystalState.Unplugged);
	}

	public void OnCrystalPlugged()
	{
		// The cancel is guarded, so plugging the crystal in when no wave cycle is running does
		// nothing.
		if (IsInvoking("SpawnExitWave"))
		{
			CancelInvoke("SpawnExitWave");
		}

		ambiantLightCrystalPhaseAnim.Play("Default");

		// A null handle means OnCrystalUnplugged never started the quest music in this level, so
		// there is nothing to stop.
		if (musicCrystalQuest != null)
		{
			IAudioLayeredMusicService audioMusicService = Services.GetService<IAudioLayeredMusicService>();
			Diagnostics.Assert(audioMusicService != null);

			audioMusicService.StopMusic(musicCrystalQuest.Name);
		}

		NotifyCrystalStateChanged(CrystalState.Plugged);
	}

	#endregion Exit Wave Spawn

	public Room StartRoom { get; set; }

	public CrystalState CurrentCrystalState { get; set; }

	public int MajorModuleSlotCount { get; set; }

	public int MinorModuleSlotCount { get; set; }

	public int OpeningDoorCount { get; set; }

	public int EventTriggeringCount { get; set; }

	/// <summary>
	/// Makes the next Dungeon start at level 1 when it wakes.
	/// </summary>
	public static void ResetGame()
	{
		NextLevel = 1;
	}

	/// <summary>
	/// Replaces the pool with the name of every hero config in the database. It is called for a
	/// fresh level-1 start.
	/// </summary>
	public static void ResetHeroConfigPool()
	{
		HeroConfigNamePool = new List<StaticString>();

		HeroConfig[] heroConfigs = Databases.GetDatabase<HeroConfig>().GetValues();
		foreach (HeroConfig heroConfig in heroConfigs)
		{
			HeroConfigNamePool.Add(heroConfig.Name);
		}
	}

	/// <summary>
	/// Score is a weighted sum of opened doors and kills. For example, with openedDoorScoreBonus
	/// 10, mobKilledScoreBonus 5, 4 doors and 3 kills, the score is 10*4 + 5*3 = 55. Before
	/// StartDungeon creates Statistics, the score is 0.
	/// </summary>
	public float GetScore()
	{
		float score = 0.0f;

		if (Statistics != null)
		{
			score += openedDoorScoreBonus * Statistics.GetStat(DungeonStatistics.Stat_OpenedDoorCount);
			score += mobKilledScoreBonus * Statistics.GetStat(DungeonStatistics.Stat_KillCount);
		}

		return score;
	}

	/// <summary>
	/// These static helpers send messages to the singleton panels. The event variant also logs the
	/// event type and text.
	/// </summary>
	public static void EnqueueEventNotification(StaticString eventType, string message)
	{
		SingletonManager.Get<EventPanel>(true).EnqueueNotification(eventType, message);
		Diagnostics.Log(eventType + " event: " + message);
	}

	public static void EnqueueNotification(string message, NotificationClickHandler onClick = null)
	{
		SingletonManager.Get<NotificationPanel>(true).EnqueueNotification(message, NotificationType.Message, onClick);
	}

	public static void EnqueueErrorNotification(string message)
	{
		SingletonManager.Get<NotificationPanel>(true).EnqueueNotification(message, NotificationType.Error);
		Diagnostics.LogWarning("ERROR NOTIF: " + message);
	}

	/// <summary>
	/// Returns null with a warning when the pool is empty, and SpawnHero treats null as nothing to
	/// spawn. The pool must already exist, either from ResetHeroConfigPool or from a load.
	/// </summary>
	public static StaticString PickRandomHeroConfigNameFromPool()
	{
		if (HeroConfigNamePool.Count < 1)
		{
			Diagnostics.LogWarning("No more hero config available in pool");
			return null;
		}

		return HeroConfigNamePool.PullRandom();
	}

	public static void AddToHeroConfigPool(StaticString heroConfigName)
	{
		HeroConfigNamePool.Add(heroConfigName);
	}

	public Vector3 GetTileSize()
	{
		return tileSize;
	}

	/// <summary>
	/// Looks up the config named "Level" plus the level number; for example, Level 3 reads
	/// "Level3". A failed lookup is logged and not cached, so every later call retries the lookup
	/// and logs again.
	/// </summary>
	public DungeonLevelConfig GetLevelConfig()
	{
		if (cachedConfig == null)
		{
			IDatabase<DungeonLevelConfig> dungeonLevelConfigDB = Databases.GetDatabase<DungeonLevelConfig>();
			cachedConfig = dungeonLevelConfigDB.GetValue((StaticString) ("Level" + Level));
			if (cachedConfig == null)
			{
				Diagnostics.LogError("No dungeon config found for level " + Level);
			}
		}

		return cachedConfig;
	}

	/// <summary>
	/// Queries the database for the following level's config without touching the cache.
	/// ShowLevelVictoryScreen uses the result to choose between the end-of-level screen and the
	/// final victory panel.
	/// </summary>
	public bool IsNextLevelDefined()
	{
		IDatabase<DungeonLevelConfig> dungeonLevelConfigDB = Databases.GetDatabase<DungeonLevelConfig>();
		return dungeonLevelConfigDB.GetValue((StaticString) ("Level" + (Level + 1))) != null;
	}

	/// <summary>
	/// Crystal health in health units; for example, 40 dust with a DustHealthValue of 2.5 gives
	/// 100.
	/// </summary>
	public float GetCrystalHealth()
	{
		return DustStock * GetSimPropertyValue(SimulationProperties.DustHealthValue);
	}

	/// <summary>
	/// Converts health back to dust; for example, -10 health at DustHealthValue 2 removes 5 dust.
	/// It then unpowers random rooms until the remaining dust covers one power cost per powered
	/// room. The loop ends only when poweredRooms gets shorter or the dust suffices, so each
	/// UnPower call has to shrink that list, as UnPowerRoom does.
	/// </summary>
	public void AddCrystalHealth(float amount)
	{
		AddDust(amount / GetSimPropertyValue(SimulationProperties.DustHealthValue));

		float roomPowerDustCost = GetRoomPowerDustCost();
		while (poweredRooms.Count > 0 && DustStock < poweredRooms.Count * roomPowerDustCost)
		{
			poweredRooms[UnityEngine.Random.Range(0, poweredRooms.Count)].UnPower();
		}
	}

	/// <summary>
	/// Charges the item's cost through AddDust, so the usual feedback, clamping, game-over check
	/// and room unpowering all apply. It then moves the item out of its current inventory and into
	/// destination if one is given. Affordability is not checked here, so the caller decides
	/// whether the purchase is allowed.
	/// </summary>
	public void BuyItem(InventoryItem item, Inventory destination = null, bool silent = false)
	{
		AddDust(-item.GetCost());
		if (item.CurrentInventory != null)
		{
			item.CurrentInventory.RemoveItem(item, silent);
		}

		if (destination != null)
		{
			destination.AddItem(item, silent);
		}
	}

	/// <summary>
	/// Mirror of BuyItem that credits GetSellingCost instead of charging GetCost.
	/// </summary>
	public void SellItem(InventoryItem item, Inventory destination = null, bool silent = false)
	{
		AddDust(item.GetSellingCost());
		if (item.CurrentInventory != null)
		{
			item.CurrentInventory.RemoveItem(item, silent);
		}

		if (destination != null)
		{
			destination.AddItem(item, silent);
		}
	}

	/// <summary>
	/// Registering the room as a sim child also pays out its Food, Industry, Dust and Science
	/// values through AddSimChild.
	/// </summary>
	public void AddOpenedRoom(Room room)
	{
		openedRooms.Add(room);
		AddSimChild(room);
	}

	public float GetRoomPowerDustCost()
	{
		return GetSimPropertyValue(SimulationProperties.RoomPowerDustCost);
	}

	/// <summary>
	/// Number of rooms the current dust can keep powered, rounded down; for example, 35 dust at a
	/// cost of 10 allows 3.
	/// </summary>
	public int GetMaxPoweredRoomCount()
	{
		return Mathf.FloorToInt(DustStock / GetRoomPowerDustCost());
	}

	public int GetPoweredRoomCount()
	{
		return poweredRooms.Count;
	}

	/// <summary>
	/// Uses a strict comparison because it asks whether one more room fits: with 3 allowed and 3
	/// already powered it returns false.
	/// </summary>
	public bool CanAffordRoomPowering()
	{
		return poweredRooms.Count < GetMaxPoweredRoomCount();
	}

	/// <summary>
	/// No dust is deducted here. A powered room counts against DustStock only through the
	/// poweredRooms.Count checks in AddDust, AddCrystalHealth and CanAffordRoomPowering. Returns
	/// false with an error notification when one more room cannot be afforded.
	/// </summary>
	public bool ConsumeDustToPowerRoom(Room room)
	{
		if (room.IsStartRoom)
		{
			// No cost to power the start room
			return true;
		}

		if (!CanAffordRoomPowering())
		{
			Dungeon.EnqueueErrorNotification(AgeLocalizer.Instance.LocalizeString("%Error_PowerRoomFailResources"));
			return false;
		}
		else
		{
			poweredRooms.Add(room);
			gameEventManager.TriggerDungeonFIDSChangedEvent();
			return true;
		}
	}

	/// <summary>
	/// Removing a room that is not in the list leaves the list unchanged, but the FIDS-changed
	/// event still fires.
	/// </summary>
	public void UnPowerRoom(Room room)
	{
		poweredRooms.Remove(room);
		gameEventManager.TriggerDungeonFIDSChangedEvent();
	}

	/// <summary>
	/// OnRoomPowered fires only when it has at least one subscriber.
	/// </summary>
	public void NotifyRoomPowered(Room room, bool powered)
	{
		if (OnRoomPowered != null)
		{
			OnRoomPowered(room, powered);
		}
	}

	/// <summary>
	/// Central dust mutator; an amount of zero is ignored entirely, including the event. The stock
	/// is changed and the feedback shown first. A result of 0 or below is clamped to 0, focuses the
	/// camera on the crystal, halves the time scale and calls GameOver(false). GameOver ignores
	/// repeat calls, but the focus and slow-down happen again on every further loss at 0. The stock
	/// is then capped at GetMaxDustStock.
	/// </summary>
	public void AddDust(float dustAmount, bool displayFeedback = true)
	{
		if (dustAmount == 0.0f)
		{
			return;
		}

		DustStock += dustAmount;

		if (displayFeedback)
		{
			SingletonManager.Get<MainGameScreen>(true).DisplayDustFeedback(dustAmount);
		}

		if (DustStock <= 0.0f)
		{
			DustStock = 0.0f;

			IGameCameraService gameCameraService = Services.GetService<IGameCameraService>();
			gameCameraService.Focus(SingletonManager.Get<Dungeon>(true).crystalTfm.position);
			gameCameraService.Zoom();
			Time.timeScale = 0.5f; // Slow time down for action focus

			GameOver(false);
		}

		if (DustStock > GetMaxDustStock())
		{
			DustStock = GetMaxDustStock();
		}

		// Only a loss can leave more powered rooms than the dust allows. For example, 25 dust at a
		// cost of 10 allows floor(2.5) = 2 rooms, so with 3 powered rooms exactly one random room
		// is unpowered. The excess is computed once, before the loop starts.
		if (dustAmount < 0.0f)
		{
			float roomPowerDustCost = GetRoomPowerDustCost();
			int intRoomMaxPoweredCount = Mathf.FloorToInt(DustStock / roomPowerDustCost);

			int extraRoomPoweredCount = poweredRooms.Count - intRoomMaxPoweredCount;
			while (extraRoomPoweredCount-- > 0)
			{
				poweredRooms[UnityEngine.Random.Range(0, poweredRooms.Count)].UnPower();
			}
		}

		gameEventManager.TriggerDungeonFIDSChangedEvent();
	}

	/// <summary>
	/// Unlike AddDust, there is no clamp, so the food stock can go negative here; ConsumeFood is
	/// the path that checks the stock. Food changes also fire the hero-list-changed event.
	/// </summary>
	public void AddFood(float foodAmount, bool displayFeedback = true)
	{
		if (foodAmount == 0.0f)
		{
			return;
		}

		FoodStock += foodAmount;

		if (displayFeedback)
		{
			SingletonManager.Get<MainGameScreen>(true).DisplayFoodFeedback(foodAmount);
		}

		gameEventManager.TriggerDungeonFIDSChangedEvent();
		gameEventManager.TriggerHeroListChangedEvent();
	}

	/// <summary>
	/// There is no clamp; callers that must not overdraw the stock use ConsumeIndustry.
	/// </summary>
	public void AddIndustry(float industryAmount, bool displayFeedback = true)
	{
		if (industryAmount == 0.0f)
		{
			return;
		}

		IndustryStock += industryAmount;

		if (displayFeedback)
		{
			SingletonManager.Get<MainGameScreen>(true).DisplayIndustryFeedback(industryAmount);
		}

		gameEventManager.TriggerDungeonFIDSChangedEvent();
	}

	/// <summary>
	/// There is no clamp; callers that must not overdraw the stock use ConsumeScience.
	/// </summary>
	public void AddScience(float scienceAmount, bool displayFeedback = true)
	{
		if (scienceAmount == 0.0f)
		{
			return;
		}

		ScienceStock += scienceAmount;

		if (displayFeedback)
		{
			SingletonManager.Get<MainGameScreen>(true).DisplayScienceFeedback(scienceAmount);
		}

		gameEventManager.TriggerDungeonFIDSChangedEvent();
	}

	/// <summary>
	/// A zero cost succeeds without touching the stock. A stock smaller than the cost returns false
	/// and changes nothing. Otherwise the cost goes through AddIndustry, so its feedback and event
	/// fire.
	/// </summary>
	public bool ConsumeIndustry(float industryCost)
	{
		if (industryCost == 0.0f)
		{
			return true;
		}

		if (IndustryStock < industryCost)
		{
			return false;
		}

		AddIndustry(- industryCost);
		return true;
	}

	/// <summary>
	/// Same rules as ConsumeIndustry, applied to food; a successful spend also fires the hero-list
	/// event through AddFood.
	/// </summary>
	public bool ConsumeFood(float foodCost)
	{
		if (foodCost == 0.0f)
		{
			return true;
		}

		if (FoodStock < foodCost)
		{
			return false;
		}

		AddFood(- foodCost);
		return true;
	}

	/// <summary>
	/// Same rules as ConsumeIndustry, applied to science.
	/// </summary>
	public bool ConsumeScience(float scienceCost)
	{
		if (scienceCost == 0.0f)
		{
			return true;
		}

		if (ScienceStock < scienceCost)
		{
			return false;
		}

		AddScience(- scienceCost);
		return true;
	}

	/// <summary>
	/// After the base registration, adds the child's Food, Industry, Dust and Science values to the
	/// stocks, each through its Add method so feedback and events fire; zero values are skipped.
	/// Dust goes through AddDust, so a child with negative dust can unpower rooms or end the game.
	/// </summary>
	public override void AddSimChild(SimMonoBehaviour simMB)
	{
		base.AddSimChild(simMB);

		float food = simMB.GetSimPropertyValue(SimulationProperties.Food);
		if (food != 0)
		{
			AddFood(food);
		}

		float industry = simMB.GetSimPropertyValue(SimulationProperties.Industry);
		if (industry != 0)
		{
			AddIndustry(industry);
		}

		float dust = simMB.GetSimPropertyValue(SimulationProperties.Dust);
		if (dust != 0)
		{
			AddDust(dust);
		}

        float science = simMB.GetSimPropertyValue(SimulationProperties.Science);
        if (science != 0)
        {
            AddScience(science);
        }
    }

	/// <summary>
	/// Fires FIDS-changed after the base refresh, so listeners read the recomputed production
	/// values.
	/// </summary>
	public override void Refresh(bool refreshParent = true, bool refreshChildren = false)
	{
		base.Refresh(refreshParent, refreshChildren);
		gameEventManager.TriggerDungeonFIDSChangedEvent();
	}

	/// <summary>
	/// Coroutine, meant to be started with StartCoroutine, that pays one round of income in the
	/// order industry, science, food, dust. It waits fidsIncomeDelay after each positive payment
	/// except dust. Each rate is rounded up by its Get*Prod method, so an industry rate of 2.1 pays
	/// 3. Rates of zero or below are skipped rather than charged.
	/// </summary>
	public IEnumerator ApplyFIDSIncome()
	{
		float industryProd = GetIndustryProd();
		if (industryProd > 0.0f)
		{
			AddIndustry(industryProd);
			yield return new WaitForSeconds(fidsIncomeDelay);
		}

        float scienceProd = GetScienceProd();
        if (scienceProd > 0.0f)
        {
            AddScience(scienceProd);
            yield return new WaitForSeconds(fidsIncomeDelay);
        }

        float foodProd = GetFoodProd();
		if (foodProd > 0.0f)
		{
			AddFood(foodProd);
			yield return new WaitForSeconds(fidsIncomeDelay);
		}

		float dustProd = GetDustProd();
		if (dustProd > 0.0f)
		{
			AddDust(dustProd);
		}
	}

	/// <summary>
	/// Only advances Turn and fires turn-changed; income is applied separately by ApplyFIDSIncome.
	/// </summary>
	public void IncrementTurn()
	{
		Turn++;

		gameEventManager.TriggerDungeonTurnChangedEvent();
	}

	/// <summary>
	/// Rounded up; for example, 1.2 gives 2, and -0.5 gives -0, which ApplyFIDSIncome skips because
	/// it is not above zero.
	/// </summary>
	public float GetFoodProd()
	{
		return Mathf.Ceil(GetSimPropertyValue(SimulationProperties.FoodProd));
	}

	public float GetIndustryProd()
	{
		return Mathf.Ceil(GetSimPropertyValue(SimulationProperties.IndustryProd));
	}

	public float GetDustProd()
	{
		return Mathf.Ceil(GetSimPropertyValue(SimulationProperties.DustProd));
	}

    public float GetScienceProd()
    {
        return Mathf.Ceil(GetSimPropertyValue(SimulationProperties.ScienceProd));
    }

    /// <summary>
    /// Ceiling that AddDust clamps DustStock to after every change.
    /// </summary>
    public float GetMaxDustStock()
	{
		return GetSimPropertyValue(SimulationProperties.MaxDustStock);
	}

	/// <summary>
	/// Lists the module descriptors of the given type whose BP_ property is at least 1; for
	/// example, a descriptor named Foo is listed once "BP_Foo" reaches 1. Each entry gets its
	/// industry cost from the module database. Saves and level transfers store this list and
	/// restore it by setting those properties back to 1.
	/// </summary>
	public List<ConstructibleModuleInfos> GetConstructibleModules(string moduleType)
	{
		SimulationDescriptor[] simDescriptors = GetDBDescriptorsByType((StaticString) moduleType);
		IDatabase<ModuleConfig> modulesDB = Databases.GetDatabase<ModuleConfig>();

		List<ConstructibleModuleInfos> infosList = new List<ConstructibleModuleInfos>();
		foreach (SimulationDescriptor simDescriptor in simDescriptors)
		{
			// All descs are checked to see if they are constructible
			StaticString bluePrintName = (StaticString) ("BP_" + (string) simDescriptor.Name);
			if (GetSimPropertyValue(bluePrintName) >= 1.0f)
			{
				ConstructibleModuleInfos infos = new ConstructibleModuleInfos();
				infos.ModuleName = (string) simDescriptor.Name;
				infos.IndustryCost = modulesDB.GetValue(simDescriptor.Name).IndustryCost;

				infosList.Add(infos);
			}
		}
		return infosList;
	}

	/// <summary>
	/// Picks the opened room that best matches a direction. It starts from the selected room or,
	/// when none is selected, from the camera support point. Rooms whose dot product with dir is
	/// 0.7 or less (about 45.6 degrees or more off) are skipped. The rest score alignment cubed
	/// over squared distance, and the chosen room is selected.
	/// </summary>
	public bool SelectNextRoom(Vector2 dir, float maxDist = 0)
	{
		float bestComparisonValue = float.NegativeInfinity;
		Room nextRoom = null;
		Vector3 fromPos = Room.SelectedRoom != null ? Room.SelectedRoom.transform.position : Services.GetService<IGameCameraService>().GetCamSupportPosition();
		foreach (Room room in openedRooms)
		{
			if (room == Room.SelectedRoom)
			{
				continue;
			}

			// The range check uses GetSqrDistanceFromTo, which divides out the container scale,
			// while the scoring below uses raw world positions. With the default maxDist of 0 and
			// a room selected, every room at a different position is filtered out.
			if (Room.SelectedRoom != null && GetSqrDistanceFromTo(room.transform.position, Room.SelectedRoom.transform.position) > maxDist * maxDist)
			{
				continue;
			}

			Vector3 diffPos = room.transform.position - fromPos;
			Vector2 diffPos2D = new Vector2(diffPos.x, diffPos.z);
			float alignment = Vector2.Dot(diffPos2D.normalized, dir);
			if (alignment <= 0.7f)
			{
				// This room is not in the required direction
				continue;
			}
			// Example with dir (0.6, 0.8): a room at offset (3, 4) has alignment 1 and scores 1/25
			// = 0.04. A room at (0, 2) has alignment 0.8 and scores 0.512/4 = 0.128, so the closer
			// but less aligned room wins.
			float comparisonValue = alignment * alignment * alignment / diffPos2D.sqrMagnitude;

			if (comparisonValue > bestComparisonValue)
			{
				nextRoom = room;
				bestComparisonValue = comparisonValue;
			}
		}

		if (nextRoom != null)
		{
			nextRoom.Select();
		}

		return nextRoom != null;
	}

	/// <summary>
	/// Drops a hero's equipped items as one ItemHero pickup at the hero's position in its current
	/// room. Nothing spawns if the hero has no current room or no equipped items. The spawned
	/// object is destroyed again if the prefab lacks an ItemHero component.
	/// </summary>
	public void SpawnHeroLoot(Hero hero)
	{
		Room room = hero.MoverCpnt.CurrentRoom;

		if (room == null)
		{
			return;
		}

		List<InventoryItem> lootItemList = new List<InventoryItem>();
		for (int i = 0; i < hero.EquipmentSlots.Length; ++i)
		{
			if (hero.EquipmentSlots[i].EquippedItem != null)
			{
				lootItemList.Add(hero.EquipmentSlots[i].EquippedItem);
			}
		}

		if (lootItemList.Count == 0)
		{
			// Nothing to loot
			return;
		}

		GameObject itemPrefab = GetItemPrefab(ItemType.ItemHero);
		GameObject itemGO = (GameObject) Instantiate(itemPrefab, hero.transform.position, Quaternion.identity);

		AddDynamicElementForScaling(itemGO.transform);

		ItemHero itemHero = itemGO.GetComponent<ItemHero>();
		if (itemHero != null)
		{
			itemHero.Init(lootItemList, room);
		}
		else
		{
			Destroy(itemGO);
		}
	}

	/// <summary>
	/// Coroutine run when a room is opened. EventTriggeringCount brackets the whole body, so
	/// UpdateGameMode stays in Action mode while events play, including during the wait. For a room
	/// that was already open, dust loot, room events and dungeon events are all skipped, although
	/// an event combination is still rolled.
	/// </summary>
	public IEnumerator TriggerEvents(Room openingRoom)
	{
		EventTriggeringCount++;
		UpdateGameMode();

		// Before all dungeon events, check if there is a DustLoot in the room: after the rewards, the hero will continue its way
		// but a game feedback will show when the reward will be available.
		DungeonLevelConfig levelConfig = GetLevelConfig();

		// Dust loot depends on the opening number, the floor surface and the dust already looted
		// this level; an amount of 0 or less gives nothing.
		if (!openingRoom.WasAlreadyOpen)
		{
			// Dust loot
			int dustLootAmount = levelConfig.DustLootConfig.GetValue(openingRoom.OpeningNumber, openingRoom.FloorSurface, totalDustLootAmount);
			if (dustLootAmount > 0)
			{
				AddDust(dustLootAmount);

				// Keep the total amount in current level for next dust loot
				totalDustLootAmount += dustLootAmount;

				// Get visual effect
				DustLootConfig.DustLootFeedbackStep feedbackStep = levelConfig.DustLootConfig.GetValidFeedbackStep(dustLootAmount);
				// Uses the feedback step matching the amount, or the default VFX when no step
				// matches.
				string vfxPrefab = string.Empty;
				if (feedbackStep != null)
				{
					vfxPrefab = feedbackStep.VfxPrefabName;
				}
				else
				{
					vfxPrefab = DustLootConfig.DefaultVfxPrefabName;
				}

				// The event will play the VFX
				openingRoom.PlayDustLootVFX(vfxPrefab);

				// Game Feedback
				SingletonManager.Get<MainGameScreen>(true).DisplayFIDSGameFeedback(dustLootAmount, SimulationProperties.Dust, openingRoom.transform);
			}
		}

		// Then pick if there is an event in the room or/and in the dungeon
		EventCombinationConfig eventCombinationConfig = ProbabilityConfig.PickRandomElement<EventCombinationConfig>(levelConfig.EventCombinationConfigs, openingRoom.OpeningNumber, openingRoom.FloorSurface, Level);

		// The combination roll decides which kinds of event may happen: RoomEvent, DungeonEvent or
		// DungeonAndRoomEvent.
		bool roomEvent = !openingRoom.WasAlreadyOpen &&
			(eventCombinationConfig.Name == SimulationProperties.RoomEvent
			|| eventCombinationConfig.Name == SimulationProperties.DungeonAndRoomEvent);

		bool exclusiveRoomEvent = false;

		// Trigger event if there is one
		if (roomEvent)
		{
			RoomEventConfig roomEventConfig = ProbabilityConfig.PickRandomElement<RoomEventConfig>(levelConfig.RoomEventConfigs, openingRoom.OpeningNumber, openingRoom.FloorSurface, Level);

			// Each room event name maps to one spawner. Mob rooms use the difficulty budget from
			// RoomDifficultyValueConfig for this opening number and floor surface. A name with no
			// matching branch spawns nothing but still sets exclusiveRoomEvent.
			if (roomEventConfig.Name == SimulationProperties.MobsRoomEvent)
			{
				SpawnMobs(openingRoom, levelConfig.RoomDifficultyValueConfig.GetValue(openingRoom.OpeningNumber, openingRoom.FloorSurface), false, roomEventConfig.Name);
			}
			else if (roomEventConfig.Name == SimulationProperties.ItemRoomEvent)
			{
				SpawnItem(openingRoom, roomEventConfig.Name);
			}
			else if (roomEventConfig.Name == SimulationProperties.HeroRoomEvent)
			{
				SpawnHero(openingRoom, roomEventConfig.Name);
			}
			else if (roomEventConfig.Name == SimulationProperties.NPCRoomEvent)
			{
				SpawnNPC(openingRoom, roomEventConfig.Name);
			}
			else if (roomEventConfig.Name == SimulationProperties.ExitRoomEvent)
			{
				SpawnExit(openingRoom, roomEventConfig.Name);
			}

			// An exclusive room event suppresses both the delay and any dungeon event.
			exclusiveRoomEvent = roomEventConfig.IsExclusive;
		}

		if (!exclusiveRoomEvent)
		{
			yield return new WaitForSeconds(dungeonEventDelay);

			// Only trigger dungeon events when first opening a room
			if (!openingRoom.WasAlreadyOpen)
			{
				// Trigger another event if there is one
				if (eventCombinationConfig.Name == SimulationProperties.DungeonEvent
					|| eventCombinationConfig.Name == SimulationProperties.DungeonAndRoomEvent)
				{
					DungeonEventConfig dungeonEventConfig = ProbabilityConfig.PickRandomElement<DungeonEventConfig>(levelConfig.DungeonEventConfigs, openingRoom.OpeningNumber, openingRoom.FloorSurface, Level);

					// Mob waves are the only dungeon event acted on; any other name is ignored.
					if (dungeonEventConfig.Name == SimulationProperties.MobWavesDungeonEvent)
					{
						SpawnWaves(openingRoom, dungeonEventConfig.Name);
					}
				}
			}
		}

		EventTriggeringCount--;
		UpdateGameMode();
	}

	/// <summary>
	/// First half of level start. With LoadSavedGame set, a missing or unreadable save logs an
	/// error and stops here, leaving the level unstarted; otherwise Level is taken from the save,
	/// so the level descriptor and the generated map match it. The completion handler is attached
	/// before generation starts, so it is in place even if generation finishes during the call.
	/// Loaded games regenerate the map from the saved seed.
	/// </summary>
	public void StartDungeon()
	{
		if (LoadSavedGame)
		{
			gameSaveData = TryGetGameSaveDataFromFile();

			if (gameSaveData == null)
			{
				Diagnostics.LogError("Unable to load saved game from file!");
				return;
			}

			Level = gameSaveData.Level;
		}

		// Added before the follow-up reads any simulation property, such as the initial stocks;
		// for example, level 2 adds Dungeon_Level2.
		AddDescriptor(GetDBDescriptorByName((StaticString) ("Dungeon_Level" + Level)));

		GeneralInventory = new Inventory(Inventory.GeneralInventoryName, GetSimWrapper());

		Statistics = new DungeonStatistics();

		DungeonGenerator2 dungeonGenerator = SingletonManager.Get<DungeonGenerator2>(true);

		if (LoadSavedGame)
		{
			dungeonGenerator.OnGenerationComplete += StartDungeonPostDungeonGeneration;
			dungeonGenerator.GenerateSavedDungeon(gameSaveData.DungeonGeneratorRandomSeed, Level);
		}
		else
		{
			dungeonGenerator.OnGenerationComplete += StartDungeonPostDungeonGeneration;
			dungeonGenerator.GenerateNewDungeon(Level);
		}
	}

	/// <summary>
	/// Second half of level start, called when generation completes. It detaches itself first, so a
	/// later generation does not run it again. It ends by deleting the save file, so a save can be
	/// resumed only once.
	/// </summary>
	public void StartDungeonPostDungeonGeneration()
	{
		SingletonManager.Get<DungeonGenerator2>(true).OnGenerationComplete -= StartDungeonPostDungeonGeneration;

		if (LoadSavedGame)
		{
			LoadSavedGameData(gameSaveData);
			gameSaveData = null;
		}
		else
		{
			// A new level always starts on turn 1 with the initial dust stock. Dust is never
			// carried between levels, while food, industry and science are.
			Turn = 1;
			DustStock = GetSimPropertyValue(SimulationProperties.InitDustStock);

			// Later levels keep the carried heroes, blueprints and stats and reset only the
			// event-roll occurrence counts. Level 1 rebuilds the hero pool and clears all
			// occurrence and picked-element counts.
			if (Level > 1)
			{
				LoadLevelPersistentData();

				// Reset limited random occurrences: it's level's business
				ProbabilityConfig.ResetOccurrenceCountsByType<EventCombinationConfig>();
				ProbabilityConfig.ResetOccurrenceCountsByType<RoomEventConfig>();
				ProbabilityConfig.ResetOccurrenceCountsByType<DungeonEventConfig>();
			}
			else
			{
				ResetHeroConfigPool();

				ProbabilityConfig.ResetAllOccurrenceCounts();
				MaxedProbabilityConfig.ResetAllPickedElementCounts();

				// Initial ressource stocks
				FoodStock = GetSimPropertyValue(SimulationProperties.InitFoodStock);
				IndustryStock = GetSimPropertyValue(SimulationProperties.InitIndustryStock);
				ScienceStock = GetSimPropertyValue(SimulationProperties.InitScienceStock);

				// Initial inventory
				IDatabase<InventoryConfig> inventoryDB = Databases.GetDatabase<InventoryConfig>();
				InventoryConfig generalInventoryConfig = null;
				if (inventoryDB.TryGetValue(Inventory.GeneralInventoryName, out generalInventoryConfig))
				{
					for (int i = 0; i < generalInventoryConfig.DefaultItems.Length; i++)
					{
						InventoryItem.BuildInventoryItem(
							generalInventoryConfig.DefaultItems[i].Name,
							generalInventoryConfig.DefaultItems[i].RarityName);
					}
				}

				// Initial squad
				for (int i = 0; i < GetSimPropertyValue(SimulationProperties.InitHeroCount); i++)
				{
					GameObject heroGO = (GameObject) Instantiate(heroPfb, StartRoom.CenterPosition, Quaternion.identity);
					AddDynamicElementForScaling(heroGO.transform);

					Hero hero = heroGO.GetComponent<Hero>();
					hero.Init(PickRandomHeroConfigNameFromPool(), false, 1, null, true);
				}
			}

			// Set only for new levels; a load derives it from the saved level time.
			GameStartTime = Time.time;
		}

		HeroListPanel heroListPanel = SingletonManager.Get<HeroListPanel>(true);
		heroListPanel.Load();
		heroListPanel.RefreshContent();

		// Selects the first hero. The camera moves to that hero only for a new game, because a
		// load has already moved the camera to its saved support position.
		Hero.SwitchHero(0);

		IGameCameraService gameCameraService = Services.GetService<IGameCameraService>();
		gameCameraService.Unlock();
		gameCameraService.Unzoom();
		if (!LoadSavedGame)
		{
			gameCameraService.MoveTo(Hero.SelectedHero.transform.position);
		}

		IViewService viewService = Services.GetService<IViewService>();
		Diagnostics.Assert(viewService != null);
		viewService.PostViewChange(typeof(GameView));

		gameCameraService.ActivateCamera(true);

		// The containers are scaled once per instance; elements added before this point receive
		// the container scale when it is applied.
		if (!isContainerScaled)
		{
			ScaleElements();
		}

		// Created here, so CrystalPhaseNextTurnUnpoweredRooms is null until generation completes.
		CrystalPhaseNextTurnUnpoweredRooms = new List<Room>();

		IAudioService audioService = Services.GetService<IAudioService>();
		Diagnostics.Assert(audioService != null);
		audioService.SetCategoryVolume("InGameSFX", 1.0f, 0.0f);

		IAudioLayeredMusicService audioMusicService = Services.GetService<IAudioLayeredMusicService>();
		audioMusicService.StopAllMusics();
		audioMusicService.PlayLayeredMusic((StaticString) "MusicDungeon", (StaticString) "MusicDungeon", 5);

		// Power pulses start after one full period and repeat every powerPulsePeriod.
		InvokeRepeating("PlayPowerPulse", powerPulsePeriod, powerPulsePeriod);

		// Resets any slow-down left over from a previous game over.
		Time.timeScale = 1; // default

		// Tuto for first launch
		if (string.IsNullOrEmpty(Cyrotor.Unity.Framework.Application.Registry.GetValue(registryTutorialAlreadyDisplayedKey)))
		{
			SingletonManager.Get<TutorialPanel>(true).StartTutorial(gameStartTutorialDelay);

			// The value is stored right after the tutorial starts, so the tutorial runs only on
			// the first level start.
			Cyrotor.Unity.Framework.Application.Registry.SetValue(registryTutorialAlreadyDisplayedKey, "Y");
		}

		// If there is a save file, it's not new game anymore and so should be destroyed
		DestroyGameSaveFile();
	}

	/// <summary>
	/// Unpowers the rooms queued during the previous crystal-phase turn. The list is copied and
	/// cleared first, so any room queued while this runs waits for the next turn instead of
	/// changing the list being iterated.
	/// </summary>
	public void IncrementCrystalPhaseTurn()
	{
		// Unpower rooms that got unpowered last.
		List<Room> roomsToUnpower = new List<Room>(CrystalPhaseNextTurnUnpoweredRooms);
		CrystalPhaseNextTurnUnpoweredRooms.Clear();

		foreach (Room room in roomsToUnpower)
		{
			room.UnPower();
		}
	}

	#region End of Game
	
	/// <summary>
	/// Ends the level once; later calls only log a warning. Victory expects the crystal-quest music
	/// to be playing and keys it off. In-game SFX volume is set to 0, the level and total times are
	/// recorded, and the end screen is scheduled with Invoke. Invoke counts scaled time, so after
	/// AddDust halves the time scale, a 2 second delay takes 4 real seconds.
	/// </summary>
	public void GameOver(bool victory = false)
	{
		if (IsGameOver)
		{
			Diagnostics.LogWarning("Game is already over!");
			return;
		}

		IsGameOver = true;

		if (victory)
		{
			Diagnostics.Assert(musicCrystalQuest != null);

			musicCrystalQuest.KeyOff();
			musicCrystalQuest = null;
		}

		IAudioService audioService = Services.GetService<IAudioService>();
		Diagnostics.Assert(audioService != null);
		audioService.SetCategoryVolume("InGameSFX", 0.0f, 1.0f);

		// Elapsed level time, including any part restored from a save through GameStartTime.
		float deathTime = Time.time - GameStartTime;
		Statistics.SetStat(DungeonStatistics.Stat_LevelTime, deathTime);
		Statistics.IncrementStat(DungeonStatistics.Stat_TotalTime, deathTime);

		if (victory)
		{
			Invoke("ShowLevelVictoryScreen", vistoryScreenDisplayDelay);
		}
		else
		{
			Invoke("ShowGameOverScreen", gameOverScreenDisplayDelay);
		}
	}
	
	#endregion End of Game

	/// <summary>
	/// Strategy mode requires no active mobs, no doors being opened and no events running; any
	/// other situation is Action mode. The change event fires only on an actual switch, so frequent
	/// calls are cheap.
	/// </summary>
	public void UpdateGameMode()
	{
		if (Mob.ActiveMobs.Count < 1 && OpeningDoorCount < 1 && EventTriggeringCount < 1)
		{
			if (CurrentGameMode != GameMode.Strategy)
			{
				CurrentGameMode = GameMode.Strategy;
				gameEventManager.TriggerGameModeChangedEvent();
			}
		}
		else
		{
			if (CurrentGameMode != GameMode.Action)
			{
				CurrentGameMode = GameMode.Action;
				gameEventManager.TriggerGameModeChangedEvent();
			}
		}
	}

	/// <summary>
	/// Squared distance on the ground plane in unscaled dungeon units: y is ignored, and x and z
	/// are divided by the container scale. For example, with scale (2, 1, 2), the points (0,0,0)
	/// and (4,0,6) give 2² + 3² = 13.
	/// </summary>
	public float GetSqrDistanceFromTo(Vector3 a, Vector3 b)
	{
		return Mathf.Pow((b.x - a.x) / containerScale.x, 2) + Mathf.Pow((b.z - a.z) / containerScale.z, 2);
	}

	public float GetDistanceFromTo(Vector3 a, Vector3 b)
	{
		return Mathf.Sqrt(GetSqrDistanceFromTo(a, b));
	}

	#region Private Methods

	/// <summary>
	/// Shared by both end screens: turns off the game camera, unzooms it and restores the normal
	/// time scale.
	/// </summary>
	private void OnLevelEndDisplay()
	{
		IGameCameraService gameCameraService = Services.GetService<IGameCameraService>();
		gameCameraService.ActivateCamera(false);
		gameCameraService.Unzoom();
		Time.timeScale = 1; // default
	}

	private void ShowLevelVictoryScreen()
	{
		OnLevelEndDisplay();

		if (IsNextLevelDefined())
		{
			SingletonManager.Get<EndLevelScreen>(true).Show();
		}
		else
		{
			SingletonManager.Get<VictoryPanel>(true).Show();
		}
	}

	private void ShowGameOverScreen()
	{
		OnLevelEndDisplay();
		SingletonManager.Get<GameOverPanel>(true).Show();
	}

	#endregion Private Methods

	#region Methods for game dynamic elements
	
	/// <summary>
	/// Scaling the two containers scales every child placed under them.
	/// </summary>
	public void ScaleElements()
	{
		//  First scale the containers
		staticContainer.localScale = containerScale;
		dynamicContainer.localScale = containerScale;

		isContainerScaled = true;
	}

	/// <summary>
	/// Setting Transform.parent keeps the world scale, which changes the local scale under an
	/// already scaled container. Once the containers are scaled, the original local scale is
	/// restored so the element picks up the container scale like everything else; before that, the
	/// later ScaleElements call applies it. A custom parent is used when one is given.
	/// </summary>
	public void AddStaticElementForScaling(Transform tfm, Transform parentTfm = null)
	{
		// Zoom before set as child, to avoid zoom adjustment due to scale of parent
		Vector3 preservedTfmLocalScale = tfm.localScale;
		tfm.parent = parentTfm != null ? parentTfm : staticContainer;

		if (isContainerScaled)
		{
			tfm.localScale = preservedTfmLocalScale;
		}
	}
	
	/// <summary>
	/// Same rule as AddStaticElementForScaling, applied to heroes, mobs, pickups, markers and VFX
	/// under the dynamic container.
	/// </summary>
	public void AddDynamicElementForScaling(Transform tfm, Transform parentTfm = null)
	{
		// Zoom before set as child, to avoid zoom adjustment due to scale of parent
		Vector3 preservedTfmLocalScale = tfm.localScale;
		tfm.parent = parentTfm != null ? parentTfm : dynamicContainer;
		
		if (isContainerScaled)
		{
			tfm.localScale = preservedTfmLocalScale;
		}
	}
	
	#endregion Methods for game dynamic elements

	#region Game save

	/// <summary>
	/// Name of the XML entry inside the archive.
	/// </summary>
	private static readonly string saveFileName = "DOTE.bin";
	private static readonly string saveFileContainerExtension = ".sav";
	/// <summary>
	/// Alphabet for the random 32-character key that names the save file.
	/// </summary>
	private static readonly string saveFileContainerValidChars = "abcdefghijklmnopqrstuvwxzABCDEFGHIJKLMNOPQRSTUVWXZ0123456789()[]-_";

	/// <summary>
	/// Captures the whole level in a GameSaveData snapshot, serialises it to indented UTF-8 XML in
	/// memory, and stores it as one entry of an archive file. Failures are logged rather than
	/// thrown.
	/// </summary>
	public void SaveGameData()
	{
		GameSaveData gameSaveData = new GameSaveData();

		gameSaveData.GameVersion = Cyrotor.Unity.Framework.Application.Version;

		gameSaveData.DungeonGeneratorRandomSeed = SingletonManager.Get<DungeonGenerator2>(true).Seed;
		gameSaveData.Level = Level;
		gameSaveData.Turn = Turn;
		gameSaveData.CurrentLevelTime = Time.time - GameStartTime;
		gameSaveData.TotalTime = Statistics.GetStat(DungeonStatistics.Stat_TotalTime);
		gameSaveData.KillCount = Statistics.GetStat(DungeonStatistics.Stat_KillCount);
		gameSaveData.OpenedDoorCount = Statistics.GetStat(DungeonStatistics.Stat_OpenedDoorCount);

		gameSaveData.FoodStock = FoodStock;
		gameSaveData.IndustryStock = IndustryStock;
		gameSaveData.DustStock = DustStock;
		gameSaveData.ScienceStock = ScienceStock;

		// BLUE PRINTS
		List<ConstructibleModuleInfos> infos = GetConstructibleModules((string) SimulationProperties.SimDescTypeMajorModule);
		infos.AddRange(GetConstructibleModules((string) SimulationProperties.SimDescTypeMinorModule_Support));
		infos.AddRange(GetConstructibleModules((string) SimulationProperties.SimDescTypeMinorModule_Offense));
		infos.AddRange(GetConstructibleModules((string) SimulationProperties.SimDescTypeMinorModule_Debuff));
		BluePrintSaveData bluePrintSaveData;
		List<BluePrintSaveData> bluePrintSaveDataList = new List<BluePrintSaveData>();
		foreach (ConstructibleModuleInfos info in infos)
		{
			bluePrintSaveData = new BluePrintSaveData();
			bluePrintSaveData.ModuleDescName = (StaticString) info.ModuleName;
			bluePrintSaveDataList.Add(bluePrintSaveData);
		}

		gameSaveData.BluePrints = bluePrintSaveDataList.ToArray();

		// INVENTORY
		gameSaveData.GeneralInventoryItems = new InventoryItemSaveData[GeneralInventory.AvailableItems.Count];
		// The index i is reused for the module, merchant, dust loot and exit arrays below.
		int i = 0;
		InventoryItemSaveData inventoryItemSaveData;
		foreach (InventoryItem inventoryItem in GeneralInventory.AvailableItems)
		{
			inventoryItemSaveData = new InventoryItemSaveData();
			inventoryItemSaveData.ItemDescName = inventoryItem.ItemConfig.Name;
			inventoryItemSaveData.RarityDescName = inventoryItem.RarityCfg != null ? inventoryItem.RarityCfg.Name : null;
			gameSaveData.GeneralInventoryItems[i++] = inventoryItemSaveData;
		}

		// CAMERA POSITION
		gameSaveData.CameraSupportPosition = Services.GetService<IGameCameraService>().GetCamSupportPosition();

		// POWERED ROOMS
		gameSaveData.OpenedDoorIDsHistory = Door.OpenedDoorIDsHistory.ToArray();

		// Powered room IDs leave out unpowered rooms and the start room, whose power costs
		// nothing.
		Room[] allRooms = staticContainer.GetComponentsInChildren<Room>();
		List<int> poweredRoomIDs = new List<int>();
		foreach (Room room in allRooms)
		{
			if (room.IsStartRoom)
			{
				continue;
			}

			if (!room.IsPowered)
			{
				continue;
			}

			poweredRoomIDs.Add(room.UniqueID);
		}

		gameSaveData.PoweredRoomIDs = poweredRoomIDs.ToArray();

		// Recruited heroes are sorted by their index in ActiveRecruitedHeroes, and other heroes
		// get key 1000 and go last. The saved list therefore starts with the recruited heroes in
		// recruited order, which SelectedHeroIndex refers to. Heroes being dismissed are not
		// saved.
		Hero[] allHeroes = dynamicContainer.GetComponentsInChildren<Hero>();
		// Ordering recruited by order also
		allHeroes = allHeroes.OrderBy(h => h.IsRecruited ? Hero.ActiveRecruitedHeroes.IndexOf(h) : 1000 ).ToArray();

		List<HeroSaveData> heroesDataList = new List<HeroSaveData>();
		foreach (Hero hero in allHeroes)
		{
			if (hero.IsDismissing)
			{
				continue;
			}

			HeroSaveData heroSaveData = new HeroSaveData();

			heroSaveData.Position = hero.transform.position;

			heroSaveData.SimDescName = hero.Config.Name;
			heroSaveData.Level = hero.Level;
			heroSaveData.Health = hero.HealthCpnt.GetHealth();
			heroSaveData.IsRecruited = hero.IsRecruited;

			List<HeroItemData> heroItemDataList = new List<HeroItemData>();
			EquipmentSlot[] heroEquipmentSlots = hero.EquipmentSlots;
			foreach (EquipmentSlot equipmentSlot in heroEquipmentSlots)
			{
				if (equipmentSlot.EquippedItem != null)
				{
					HeroItemData heroItemData = new HeroItemData();
					heroItemData.CategoryName = equipmentSlot.CategoryParameters.CategoryName;
					heroItemData.ItemDescName = equipmentSlot.EquippedItem.ItemConfig.Name;
					heroItemData.RarityDescName = equipmentSlot.EquippedItem.RarityCfg != null ? equipmentSlot.EquippedItem.RarityCfg.Name : null;
					heroItemDataList.Add(heroItemData);
				}
			}

			heroSaveData.Items = heroItemDataList.ToArray();

			heroesDataList.Add(heroSaveData);
		}
		gameSaveData.HeroesData = heroesDataList.ToArray();
		gameSaveData.HeroConfigNamePool = HeroConfigNamePool.ToArray();
		gameSaveData.SelectedHeroIndex = Hero.ActiveRecruitedHeroes.IndexOf(Hero.SelectedHero);

		// MODULES
		MinorModule[] minorModules = dynamicContainer.GetComponentsInChildren<MinorModule>();
		gameSaveData.MinorModulesData = new MinorModuleSaveData[minorModules.Length];
		MinorModuleSaveData minorModuleSaveData;
		i = 0;
		foreach (MinorModule minorModule in minorModules)
		{
			minorModuleSaveData = new MinorModuleSaveData();
			minorModuleSaveData.SlotID = minorModule.Slot.UniqueID;
			minorModuleSaveData.SimDescName = (StaticString) minorModule.GetSimDescriptorName();
			minorModuleSaveData.Health = minorModule.HealthCpnt.GetHealth();
			gameSaveData.MinorModulesData[i++] = minorModuleSaveData;
		}

		MajorModule[] majorModules = dynamicContainer.GetComponentsInChildren<MajorModule>();
		gameSaveData.MajorModulesData = new MajorModuleSaveData[majorModules.Length >=1 ? majorModules.Length -1 : 0];
		MajorModuleSaveData majorModuleSaveData;
		i = 0;
		foreach (MajorModule majorModule in majorModules)
		{
			if (majorModule.IsCrystal)
			{
				continue;
			}

			majorModuleSaveData = new MajorModuleSaveData();
			majorModuleSaveData.RoomID = majorModule.ParentRoom.UniqueID;
			majorModuleSaveData.SimDescName = (StaticString) majorModule.GetSimDescriptorName();
			majorModuleSaveData.Health = majorModule.HealthCpnt.GetHealth();
			gameSaveData.MajorModulesData[i++] = majorModuleSaveData;
		}
		
		// MERCHANTS
		NPCMerchant[] currentMerchants = dynamicContainer.GetComponentsInChildren<NPCMerchant>();
		gameSaveData.MerchantsData = new MerchantSaveData[currentMerchants.Length];
		MerchantSaveData merchantSaveData;
		i = 0;
		foreach (NPCMerchant currentMerchant in currentMerchants)
		{
			merchantSaveData = new MerchantSaveData();
			merchantSaveData.Position = currentMerchant.transform.position;
			merchantSaveData.Health = currentMerchant.HealthCpnt.GetHealth();
			merchantSaveData.Items = new InventoryItemSaveData[currentMerchant.CurrentInventory.AvailableItems.Count];
			int j = 0;
			foreach (InventoryItem inventoryItem in currentMerchant.CurrentInventory.AvailableItems)
			{
				inventoryItemSaveData = new InventoryItemSaveData();
				inventoryItemSaveData.ItemDescName = inventoryItem.ItemConfig.Name;
				inventoryItemSaveData.RarityDescName = inventoryItem.RarityCfg != null ? inventoryItem.RarityCfg.Name : null;
				merchantSaveData.Items[j++] = inventoryItemSaveData;
			}
			gameSaveData.MerchantsData[i++] = merchantSaveData;
		}

		// ITEMS
		Item[] allItems = dynamicContainer.GetComponentsInChildren<Item>();
		LootItemSaveData lootItemSaveData;
		List<LootItemSaveData> lootItemsSaveData = new List<LootItemSaveData>();
		// Acquired items are skipped; ItemHero and Chest pickups also store the items they
		// contain.
		foreach (Item item in allItems)
		{
			if (item.IsAcquired)
			{
				continue;
			}

			lootItemSaveData = new LootItemSaveData();
			lootItemSaveData.Position = item.transform.position;
			lootItemSaveData.ItemName = item.ItemName;
			lootItemSaveData.Type = item.Type;
			lootItemSaveData.ParentRoomID = item.ParentRoom.UniqueID;

			if (item.Type == ItemType.ItemHero || item.Type == ItemType.Chest)
			{
				// Both ItemHero and Chest types are read as ItemHero components.
				ItemHero itemHero = (ItemHero) item;
				if (itemHero.ItemElements != null && itemHero.ItemElements.Count > 0)
				{
					lootItemSaveData.ChestItems = new InventoryItemSaveData[itemHero.ItemElements.Count];
					int j = 0;
					foreach (ItemHeroElement itemHeroElement in itemHero.ItemElements)
					{
						lootItemSaveData.ChestItems[j] = new InventoryItemSaveData();
						lootItemSaveData.ChestItems[j].ItemDescName = itemHeroElement.ItemHeroCfg.Name;
						lootItemSaveData.ChestItems[j].RarityDescName = itemHeroElement.RarityCfg != null ? itemHeroElement.RarityCfg.Name : null;
						j++;
					}
				}
			}

			lootItemsSaveData.Add(lootItemSaveData);
		}
		gameSaveData.LootItems = lootItemsSaveData.ToArray();

		// DUST LOOTS
		MobDustLoot[] dustLoots = dynamicContainer.GetComponentsInChildren<MobDustLoot>();
		gameSaveData.DustLoots = new DustLootSaveData[dustLoots.Length];
		DustLootSaveData dustLootSaveData;
		i = 0;
		foreach (MobDustLoot dustLoot in dustLoots)
		{
			dustLootSaveData = new DustLootSaveData();
			dustLootSaveData.Position = dustLoot.transform.position;
			dustLootSaveData.Amount = dustLoot.DustAmount;
			dustLootSaveData.ParentRoomID = dustLoot.ParentRoom.UniqueID;
			gameSaveData.DustLoots[i++] = dustLootSaveData;
		}

		// EXITS
		CrystalModuleSlot[] exitSlots = dynamicContainer.GetComponentsInChildren<CrystalModuleSlot>();
		gameSaveData.Exits = new ExitSaveData[exitSlots.Length >= 1 ? exitSlots.Length -1 : 0];
		ExitSaveData exitSaveData;
		i = 0;
		foreach (CrystalModuleSlot exitSlot in exitSlots)
		{
			if (!exitSlot.IsExitSlot)
			{
				// Crystal !
				continue;
			}

			exitSaveData = new ExitSaveData();
			exitSaveData.RoomID = exitSlot.ParentRoom.UniqueID;
			gameSaveData.Exits[i++] = exitSaveData;
		}

		// Only non-zero occurrence counts are written, because loading resets every count to 0
		// before applying the saved ones.
		List<ProbabilityConfigOccurrenceCountData> probabilityConfigOccurrenceCountDataList = new List<ProbabilityConfigOccurrenceCountData>();
		if (ProbabilityConfig.OccurrenceCounts != null)
		{
			ProbabilityConfigOccurrenceCountData probabilityConfigOccurrenceCountData;
			foreach (KeyValuePair<string, Dictionary<string, int>> probabilityConfigOccurrenceCountDictFrom in ProbabilityConfig.OccurrenceCounts)
			{
				foreach (KeyValuePair<string, int> probabilityConfigOccurrenceCount in probabilityConfigOccurrenceCountDictFrom.Value)
				{
					if (probabilityConfigOccurrenceCount.Value == 0)
					{
						// No need to save, default value anyway;
						continue;
					}

					probabilityConfigOccurrenceCountData = new ProbabilityConfigOccurrenceCountData();
					probabilityConfigOccurrenceCountData.TypeName = probabilityConfigOccurrenceCountDictFrom.Key;
					probabilityConfigOccurrenceCountData.Name = probabilityConfigOccurrenceCount.Key;
					probabilityConfigOccurrenceCountData.Count = probabilityConfigOccurrenceCount.Value;
					probabilityConfigOccurrenceCountDataList.Add(probabilityConfigOccurrenceCountData);
				}
			}
		}

		gameSaveData.ProbabilityConfigOccurrenceCounts = probabilityConfigOccurrenceCountDataList.ToArray();

		// MaxedProbabilityConfig picked elements counts
		List<MaxedProbabilityConfigPickedElementCountData> maxedProbabilityConfigPickedElementCountDataList = new List<MaxedProbabilityConfigPickedElementCountData>();
		// The same zero-skipping rule applies to MaxedProbabilityConfig picked-element counts.
		if (MaxedProbabilityConfig.PickedElementCounts != null)
		{
			MaxedProbabilityConfigPickedElementCountData maxedProbabilityConfigPickedElementCountData;
			foreach (KeyValuePair<string, Dictionary<StaticString, int>> maxedProbabilityConfigPickedElementCountDictFrom in MaxedProbabilityConfig.PickedElementCounts)
			{
				foreach (KeyValuePair<StaticString, int> maxedProbabilityConfigPickedElementCount in maxedProbabilityConfigPickedElementCountDictFrom.Value)
				{
					if (maxedProbabilityConfigPickedElementCount.Value == 0)
					{
						// No need to save, default value anyway;
						continue;
					}

					maxedProbabilityConfigPickedElementCountData = new MaxedProbabilityConfigPickedElementCountData();
					maxedProbabilityConfigPickedElementCountData.TypeName = maxedProbabilityConfigPickedElementCountDictFrom.Key;
					maxedProbabilityConfigPickedElementCountData.Name = maxedProbabilityConfigPickedElementCount.Key;
					maxedProbabilityConfigPickedElementCountData.Count = maxedProbabilityConfigPickedElementCount.Value;
					maxedProbabilityConfigPickedElementCountDataList.Add(maxedProbabilityConfigPickedElementCountData);
				}
			}
		}

		gameSaveData.MaxedProbabilityConfigPickedElementCounts = maxedProbabilityConfigPickedElementCountDataList.ToArray();

		// WRITE autosave file
		PlayerPrefs.SetString("SaveValidationKey", GenerateSaveValidationKey());
		PlayerPrefs.Save();

		// GetGameSaveFilePath reads the key just stored, so each save gets a new random file name.
		string saveFilePath = GetGameSaveFilePath();

		string directoryPath = System.IO.Path.GetDirectoryName(saveFilePath);
		if (!Directory.Exists(directoryPath))
		{
			Directory.CreateDirectory(directoryPath);
		}

		// The XML is built in memory first and then added to the archive under saveFileName; the
		// finally block closes the memory stream in every case.
		MemoryStream saveFile = new MemoryStream();
		try
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = Encoding.UTF8;
			settings.Indent = true;
			settings.IndentChars = "  ";
			settings.NewLineChars = "\r\n";
			// Line breaks are normalised to CRLF.
			settings.NewLineHandling = NewLineHandling.Replace;
			settings.OmitXmlDeclaration = false;

			using (XmlWriter xmlWriter = XmlWriter.Create(saveFile, settings))
			{
				xmlWriter.WriteStartDocument();
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(GameSaveData));
				xmlSerializer.Serialize(xmlWriter, gameSaveData);
			}

			using (Cyrotor.IO.Archive archive = Cyrotor.IO.Archive.Open(saveFilePath, Cyrotor.IO.ArchiveMode.Create))
			{
				archive.Add(saveFileName, saveFile);
			}
		}
		catch (Exception exception)
		{
			Diagnostics.LogError("Serialization failed: {0}", exception.ToString());
		}
		finally
		{
			if (saveFile != null)
			{
				saveFile.Close();
			}
		}
	}

	/// <summary>
	/// Each of the 32 characters is drawn from saveFileContainerValidChars. Random.Range with int
	/// bounds excludes the upper bound, so every index drawn is valid.
	/// </summary>
	private static string GenerateSaveValidationKey()
	{
		string saveValidationKey = string.Empty;
		for (int i = 0; i < 32; i++)
		{
			saveValidationKey += saveFileContainerValidChars[UnityEngine.Random.Range(0, saveFileContainerValidChars.Length)];
		}

		return saveValidationKey;
	}

	/// <summary>
	/// The path is the user directory plus the key plus ".sav". If no key is stored, a fresh key is
	/// generated as the default but not stored, so the path names a file that almost surely does
	/// not exist.
	/// </summary>
	private static string GetGameSaveFilePath()
	{
		// Get (or create the first one) unique (normally) key to store the save file name
		string saveValidationKey = PlayerPrefs.GetString("SaveValidationKey", GenerateSaveValidationKey());

		return System.IO.Path.Combine(Cyrotor.Unity.Framework.Application.UserDirectory, saveValidationKey + saveFileContainerExtension);
	}

	/// <summary>
	/// True only when a file exists under the name given by the currently stored key.
	/// </summary>
	public static bool HasSaveFile()
	{
		return File.Exists(GetGameSaveFilePath());
	}

	/// <summary>
	/// Returns null when the file is missing, lacks the saveFileName entry, or fails to parse;
	/// parse errors are logged. The archive is closed in every case.
	/// </summary>
	private GameSaveData TryGetGameSaveDataFromFile()
	{
		GameSaveData gameSaveData = null;

		string saveFilePath = GetGameSaveFilePath();

		if (File.Exists(saveFilePath))
		{
			Cyrotor.IO.Archive archive = null;
			try
			{
				archive = Cyrotor.IO.Archive.Open(saveFilePath, Cyrotor.IO.ArchiveMode.ReadOnly);
				MemoryStream stream = null;
				if (archive.TryGet(saveFileName, out stream))
				{
					using (stream)
					{
						using (XmlReader reader = XmlReader.Create(stream))
						{
							// Moves the reader onto the GameSaveData element before deserialising.
							reader.ReadToDescendant("GameSaveData");
							var serialize = new XmlSerializer(typeof(GameSaveData));
							gameSaveData = serialize.Deserialize(reader) as GameSaveData;
						}
					}
				}
			}
			catch (Exception exception)
			{
				Diagnostics.LogError("Deserialization failed: {0}", exception.ToString());
			}
			finally
			{
				if (archive != null)
				{
					archive.Close();
				}
			}
		}

		return gameSaveData;
	}

	/// <summary>
	/// Deletes the current save and rotates the key, so GetGameSaveFilePath and HasSaveFile then
	/// point at a name with no file.
	/// </summary>
	private void DestroyGameSaveFile()
	{
		string saveFilePath = GetGameSaveFilePath();

		if (File.Exists(saveFilePath))
		{
			File.Delete(saveFilePath);
		}

		// Refresh the save validation key now to prevent weird internal data corruption against save/load again though it should not happen
		PlayerPrefs.SetString("SaveValidationKey", GenerateSaveValidationKey());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Replays a save onto a dungeon freshly generated from the saved seed, so rooms, doors and
	/// slots resolve by their UniqueIDs. Order matters: doors are reopened before rooms are
	/// powered, rooms are powered before modules are built, and heroes are created before the saved
	/// selection index is applied.
	/// </summary>
	public void LoadSavedGameData(GameSaveData gameSaveData)
	{
		Turn = gameSaveData.Turn;
		// Example: loaded at Time.time 10 with 300 s of saved level time, GameStartTime becomes
		// -290, so elapsed time resumes at 300.
		GameStartTime = Time.time - gameSaveData.CurrentLevelTime;
		Statistics.SetStat(DungeonStatistics.Stat_TotalTime, gameSaveData.TotalTime);
		Statistics.SetStat(DungeonStatistics.Stat_KillCount, gameSaveData.KillCount);
		// The door-count stat is set to the saved count minus the number of door openings replayed
		// below; for example, 12 saved with 12 in the history starts at 0.
		Statistics.SetStat(DungeonStatistics.Stat_OpenedDoorCount, gameSaveData.OpenedDoorCount - gameSaveData.OpenedDoorIDsHistory.Length);

		FoodStock = gameSaveData.FoodStock;
		IndustryStock = gameSaveData.IndustryStock;
		DustStock = gameSaveData.DustStock;
		ScienceStock = gameSaveData.ScienceStock;

		foreach (BluePrintSaveData bluePrintSaveData in gameSaveData.BluePrints)
		{
			SetSimPropertyBaseValue((StaticString) ("BP_" + (string) bluePrintSaveData.ModuleDescName), 1.0f);
		}

		foreach (InventoryItemSaveData generalInventoryItem in gameSaveData.GeneralInventoryItems)
		{
			InventoryItem.BuildInventoryItem(generalInventoryItem.ItemDescName, generalInventoryItem.RarityDescName);
		}

		Cyrotor.Unity.Framework.Services.GetService<IGameCameraService>().MoveTo(gameSaveData.CameraSupportPosition);

		foreach (DoorOpeningData doorOpeningData in gameSaveData.OpenedDoorIDsHistory)
		{
			// Door openings are replayed in saved order, each one from the room recorded with it.
			UniqueIDManager.Get<Door>(doorOpeningData.DoorID).Open(UniqueIDManager.Get<Room>(doorOpeningData.OpeningRoomID), false, true);
		}

		// Need to power rooms from upper in depth
		List<Room> roomsToPower = new List<Room>();
		foreach (int powerRoomID in gameSaveData.PoweredRoomIDs)
		{
			roomsToPower.Add(UniqueIDManager.Get<Room>(powerRoomID));
		}
		// Order by depth
		roomsToPower = roomsToPower.OrderBy(r => r.Depth).ToList();

		// Rooms are tried shallowest first. A room whose Power call returns false goes back to the
		// end of the queue and is retried after the deeper ones. The counter stops the loop after
		// 1000 attempts, and any rooms still queued are reported as an error.
		int powerLoopSafetyCounter = 0;
		while (roomsToPower.Count > 0 && powerLoopSafetyCounter < 1000)
		{
			powerLoopSafetyCounter++;
			// Extract the one with lesser depth
			Room roomToPower = roomsToPower.PullAt(0);

			Diagnostics.LogWarning("POWER room ID " + roomToPower.UniqueID + " depth=" + roomToPower.Depth);

			if (!roomToPower.Power(false, false, true, false))
			{
				roomsToPower.Add(roomToPower);
			}
		}

		if (roomsToPower.Count > 0)
		{
			Diagnostics.LogError("Couldn't restore all rooms to power (" + roomsToPower.Count + " remaining)");
		}

		foreach (HeroSaveData heroSaveData in gameSaveData.HeroesData)
		{
			GameObject heroGO = (GameObject) Instantiate(heroPfb, heroSaveData.Position, Quaternion.identity);
			AddDynamicElementForScaling(heroGO.transform);
			
			Hero hero = heroGO.GetComponent<Hero>();

			// Equipped items are regrouped by equipment category, the shape Hero.Init takes for
			// starting equipment.
			Dictionary<StaticString, List<ItemPersistentData>> itemsByCategory = new Dictionary<StaticString, List<ItemPersistentData>>();
			foreach (HeroItemData heroItemData in heroSaveData.Items)
			{
				ItemPersistentData itemPersistentData = new ItemPersistentData();
				itemPersistentData.ItemDescName = heroItemData.ItemDescName;
				itemPersistentData.RarityDescName = heroItemData.RarityDescName;

				if (!itemsByCategory.ContainsKey(heroItemData.CategoryName))
				{
					itemsByCategory[heroItemData.CategoryName] = new List<ItemPersistentData>();
				}
				itemsByCategory[heroItemData.CategoryName].Add(itemPersistentData);
			}
			
			hero.Init(heroSaveData.SimDescName, !heroSaveData.IsRecruited, heroSaveData.Level, itemsByCategory, false);
		}

		// The pool is restored after the heroes are created.
		HeroConfigNamePool = gameSaveData.HeroConfigNamePool.ToList();

		// Selects the hero at the index SaveGameData stored into ActiveRecruitedHeroes.
		Hero.ActiveRecruitedHeroes[gameSaveData.SelectedHeroIndex].Select(false);

		foreach (MinorModuleSaveData minorModuleSaveData in gameSaveData.MinorModulesData)
		{
			MinorModuleSlot minorModuleSlot = UniqueIDManager.Get<MinorModuleSlot>(minorModuleSaveData.SlotID);
			minorModuleSlot.ParentRoom.BuildModule(minorModuleSaveData.SimDescName, minorModuleSlot.transform.position, false, false, true);
		}

		foreach (MajorModuleSaveData majorModuleSaveData in gameSaveData.MajorModulesData)
		{
			Room room = UniqueIDManager.Get<Room>(majorModuleSaveData.RoomID);
			room.BuildModule(majorModuleSaveData.SimDescName, false, false, true);
		}

		// Every merchant is rebuilt from the first NPC config in the database and its matching
		// prefab.
		NPCConfig npcConfig = Databases.GetDatabase<NPCConfig>().GetValues()[0];
		GameObject npcPfb = GetNPCPrefab(npcConfig);
		foreach (MerchantSaveData merchantSaveData in gameSaveData.MerchantsData)
		{
			GameObject merchantGO = (GameObject) Instantiate(npcPfb, merchantSaveData.Position, Quaternion.identity);
			AddDynamicElementForScaling(merchantGO.transform);
			NPCMerchant merchant = merchantGO.GetComponent<NPCMerchant>();
			merchant.Init(npcConfig, null, false);
			foreach (InventoryItemSaveData inventoryItem in merchantSaveData.Items)
			{
				InventoryItem.BuildInventoryItem(inventoryItem.ItemDescName, inventoryItem.RarityDescName, merchant.CurrentInventory);
			}
		}

		foreach (LootItemSaveData lootItemSaveData in gameSaveData.LootItems)
		{
			GameObject itemPrefab = GetItemPrefab(lootItemSaveData.Type);
			GameObject itemGO = (GameObject) Instantiate(itemPrefab, lootItemSaveData.Position, Quaternion.identity);
			AddDynamicElementForScaling(itemGO.transform);
			Item item = itemGO.GetComponent<Item>();
			if (lootItemSaveData.Type == ItemType.ItemHero || lootItemSaveData.Type == ItemType.Chest)
			{
				if (lootItemSaveData.ChestItems != null && lootItemSaveData.ChestItems.Length > 0)
				{	
					ItemHero itemHero = (ItemHero) item;
					itemHero.ItemElements = new List<ItemHeroElement>();
					foreach (InventoryItemSaveData chestItem in lootItemSaveData.ChestItems)
					{
						// Chest contents are rebuilt from config names. A rarity name is resolved
						// through the item config, and a null rarity name leaves the element
						// without a rarity.
						ItemHeroConfig itemHeroConfig = (ItemHeroConfig) Databases.GetDatabase<ItemConfig>().GetValue(chestItem.ItemDescName);
						RarityConfig rarityConfig;
						if (chestItem.RarityDescName != (StaticString) null)
						{
							rarityConfig = itemHeroConfig.GetRandomRarityParametersByName(chestItem.RarityDescName);
						}
						else
						{
							rarityConfig = null;
						}
						itemHero.ItemElements.Add(new ItemHeroElement(itemHeroConfig, rarityConfig));
					}
				}
			}
			item.Init(lootItemSaveData.ItemName, UniqueIDManager.Get<Room>(lootItemSaveData.ParentRoomID), lootItemSaveData.Type);
		}

		foreach (DustLootSaveData dustLootSaveData in gameSaveData.DustLoots)
		{
			GameObject dustLootGO = (GameObject) Instantiate(dustLootPfb, dustLootSaveData.Position, Quaternion.identity);
			AddDynamicElementForScaling(dustLootGO.transform);
			MobDustLoot dustLoot = dustLootGO.GetComponent<MobDustLoot>();
			dustLoot.Init(dustLootSaveData.Amount, UniqueIDManager.Get<Room>(dustLootSaveData.ParentRoomID));
		}

		foreach (ExitSaveData exitSaveData in gameSaveData.Exits)
		{
			UniqueIDManager.Get<Room>(exitSaveData.RoomID).AddCrystalSlot(true);
		}

		// Counts are cleared before the saved non-zero values are applied.
		ProbabilityConfig.ResetAllOccurrenceCounts();
		foreach (ProbabilityConfigOccurrenceCountData probabilityConfigOccurrenceCountData in gameSaveData.ProbabilityConfigOccurrenceCounts)
		{
			ProbabilityConfig.SetOccurrenceCount(probabilityConfigOccurrenceCountData.TypeName, probabilityConfigOccurrenceCountData.Name, probabilityConfigOccurrenceCountData.Count);
		}

		MaxedProbabilityConfig.ResetAllPickedElementCounts();
		foreach (MaxedProbabilityConfigPickedElementCountData maxedProbabilityConfigPickedElementCountData in gameSaveData.MaxedProbabilityConfigPickedElementCounts)
		{
			MaxedProbabilityConfig.SetPickedElementCount(maxedProbabilityConfigPickedElementCountData.TypeName, maxedProbabilityConfigPickedElementCountData.Name, maxedProbabilityConfigPickedElementCountData.Count);
		}
	}

	/// <summary>
	/// Stores what carries over to the next level: the food, industry and science stocks (not
	/// dust), the time, kill and door stats, the unlocked blueprints, and each recruited hero with
	/// its level and equipped items by category.
	/// </summary>
	public void SaveLevelPersistentData()
	{
		levelPersistentData = new DungeonLevelPersistentData();

		levelPersistentData.FoodStock = FoodStock;
		levelPersistentData.IndustryStock = IndustryStock;
		levelPersistentData.ScienceStock = ScienceStock;

		levelPersistentData.TotalTime = Statistics.GetStat(DungeonStatistics.Stat_TotalTime);
		levelPersistentData.KillCount = Statistics.GetStat(DungeonStatistics.Stat_KillCount);
		levelPersistentData.OpenedDoorCount = Statistics.GetStat(DungeonStatistics.Stat_OpenedDoorCount);

		List<ConstructibleModuleInfos> infos = GetConstructibleModules((string) SimulationProperties.SimDescTypeMajorModule);
		infos.AddRange(GetConstructibleModules((string) SimulationProperties.SimDescTypeMinorModule_Support));
		infos.AddRange(GetConstructibleModules((string) SimulationProperties.SimDescTypeMinorModule_Offense));
		infos.AddRange(GetConstructibleModules((string) SimulationProperties.SimDescTypeMinorModule_Debuff));

		BluePrintPersistentData bluePrintPersistentData;
		foreach (ConstructibleModuleInfos info in infos)
		{
			bluePrintPersistentData = new BluePrintPersistentData();
			bluePrintPersistentData.ModuleDescName = (StaticString) info.ModuleName;
			levelPersistentData.BluePrints.Add(bluePrintPersistentData);
		}

		HeroPersistentData heroPersistentData;
		ItemPersistentData itemPersistentData;
		foreach(Hero hero in Hero.ActiveRecruitedHeroes)
		{
			heroPersistentData = new HeroPersistentData();
			heroPersistentData.HeroDescName = hero.GetDescriptorByType(SimulationProperties.SimDescTypeHero).Name;
			heroPersistentData.Level = hero.Level;
			foreach (EquipmentSlot equipmentSlot in hero.EquipmentSlots)
			{
				if (equipmentSlot.EquippedItem != null)
				{
					itemPersistentData = new ItemPersistentData();
					itemPersistentData.ItemDescName = equipmentSlot.EquippedItem.ItemConfig.Name;
					itemPersistentData.RarityDescName = equipmentSlot.EquippedItem.RarityCfg != null ? equipmentSlot.EquippedItem.RarityCfg.Name : null;
					heroPersistentData.AddItemData(equipmentSlot.CategoryParameters.CategoryName, itemPersistentData);
				}
			}
			levelPersistentData.Heroes.Add(heroPersistentData);
		}
	}

	/// <summary>
	/// Adds the carried stocks on top of the current ones without feedback, restores the stats and
	/// blueprints, and recreates the carried heroes at the start room center. Requires
	/// SaveLevelPersistentData to have run at the end of an earlier level.
	/// </summary>
	public void LoadLevelPersistentData()
	{
		// Load the values of the last level
		AddFood(levelPersistentData.FoodStock, false);
		AddIndustry(levelPersistentData.IndustryStock, false);
		AddScience(levelPersistentData.ScienceStock, false);

		Statistics.SetStat(DungeonStatistics.Stat_TotalTime, levelPersistentData.TotalTime);
		Statistics.SetStat(DungeonStatistics.Stat_KillCount, levelPersistentData.KillCount);
		Statistics.SetStat(DungeonStatistics.Stat_OpenedDoorCount, levelPersistentData.OpenedDoorCount);

		foreach (BluePrintPersistentData bluePrintPersistentData in levelPersistentData.BluePrints)
		{
			SetSimPropertyBaseValue((StaticString) ("BP_" + (string)bluePrintPersistentData.ModuleDescName), 1.0f);
		}

		foreach (HeroPersistentData heroPersistentData in levelPersistentData.Heroes)
		{
			GameObject heroGO = (GameObject) Instantiate(heroPfb, StartRoom.CenterPosition, Quaternion.identity);
			AddDynamicElementForScaling(heroGO.transform);
			Hero hero = heroGO.GetComponent<Hero>();
			hero.Init(heroPersistentData.HeroDescName, false, heroPersistentData.Level, heroPersistentData.ItemsByCategory, true);
		}
	}
	
	#endregion Game save
	
	#region Crystal State Management

	/// <summary>
	/// The new state is stored before listeners are notified, so handlers and PlayPowerPulse see
	/// it.
	/// </summary>
	public void NotifyCrystalStateChanged(CrystalState state)
	{
		CurrentCrystalState = state;

		if (OnCrystalStateChanged != null)
		{
			OnCrystalStateChanged(state);
		}
	}

	#endregion Crystal State Management

	#region Offscreen Marker

	/// <summary>
	/// Spawns a marker that tracks a fixed position; the overload below tracks a transform that may
	/// move.
	/// </summary>
	public OffscreenMarker DisplayOffscreenMarker(Vector3 trackedPos, float displayDuration = -1, SpriteAnimation iconAnim = null)
	{
		GameObject offscreenMarkerGO = (GameObject) Instantiate(offscreenMarkerPfb, Vector3.zero, Quaternion.identity);
		AddDynamicElementForScaling(offscreenMarkerGO.transform);
		OffscreenMarker offscreenMarker = offscreenMarkerGO.GetComponent<OffscreenMarker>();
		offscreenMarker.Init(trackedPos, displayDuration, iconAnim);
		return offscreenMarker;
	}

	public OffscreenMarker DisplayOffscreenMarker(Transform trackedTfm, float displayDuration = -1, SpriteAnimation iconAnim = null)
	{
		GameObject offscreenMarkerGO = (GameObject) Instantiate(offscreenMarkerPfb, Vector3.zero, Quaternion.identity);
		AddDynamicElementForScaling(offscreenMarkerGO.transform);
		OffscreenMarker offscreenMarker = offscreenMarkerGO.GetComponent<OffscreenMarker>();
		offscreenMarker.Init(trackedTfm, displayDuration, iconAnim);
		return offscreenMarker;
	}

	/// <summary>
	/// Keeps the crystal transform and retargets the existing crystal marker, if any, to it.
	/// </summary>
	public void UpdateCrystalTfm(Transform crystalTfm)
	{
		this.crystalTfm = crystalTfm;
		if (crystalMarker != null)
		{
			crystalMarker.UpdateTrackedTfm(crystalTfm);
		}
	}

	#endregion Offscreen Marker

	/// <summary>
	/// Level is taken from NextLevel before base.Awake runs, and the event service is fetched after
	/// it.
	/// </summary>
	protected override void Awake()
	{
		Level = NextLevel;

		base.Awake();

		gameEventManager = Services.GetService<IGameEventService>();
	}

	/// <summary>
	/// The first entry whose Type matches wins; a null table or no match falls back to itemPfb.
	/// </summary>
	private GameObject GetItemPrefab(ItemType itemType)
	{
		if (itemsPfb != null)
		{
			for (int i = 0; i < itemsPfb.Length; i++)
			{
				if (itemsPfb[i].Type == itemType)
				{
					return itemsPfb[i].Prefab;
				}
			}
		}

		// Default
		return itemPfb;
	}

	/// <summary>
	/// The first entry whose Type matches the config's NPCType wins; a null table or no match falls
	/// back to npcPfb.
	/// </summary>
	private GameObject GetNPCPrefab(NPCConfig npcConfig)
	{
		if (npcsPfb != null)
		{
			for (int i = 0; i < npcsPfb.Length; i++)
			{
				if (npcsPfb[i].Type == npcConfig.NPCType)
				{
					return npcsPfb[i].Prefab;
				}
			}
		}

		// Default
		return npcPfb;
	}

	/// <summary>
	/// Picks an item config, limited by MaxedProbabilityConfig, for this opening number and floor
	/// surface; a null pick spawns nothing. Resource items and treasure types each get a jingle,
	/// and other types play none.
	/// </summary>
	private void SpawnItem(Room spawnRoom, StaticString eventType)
	{
		ItemConfig itemConfig = MaxedProbabilityConfig.PickLimitedRandomElement<ItemConfig>(spawnRoom.OpeningNumber, spawnRoom.FloorSurface, 0);
		if (itemConfig == null)
		{
			return;
		}

		Diagnostics.Log("Spawning " + itemConfig.Name + " (" + itemConfig.Type + ") item in " + spawnRoom.name);

		GameObject itemPrefab = GetItemPrefab(itemConfig.Type);
		GameObject itemGO = (GameObject) Instantiate(itemPrefab, spawnRoom.transform.position, Quaternion.identity);
		AddDynamicElementForScaling(itemGO.transform);
		Item item = itemGO.GetComponent<Item>();
		item.Init(itemConfig.Name, spawnRoom, itemConfig.Type);

		EnqueueEventNotification(eventType, item.GetSpawnNotificationDescription(itemConfig));

		// SFX
		var audioEventService = Services.GetService<IAudioEventService>();
		switch (itemConfig.Type)
		{
			case ItemType.FIDS:
				audioEventService.Play2DEvent((StaticString)"Master/Jingles/Ressource");
				break;

			case ItemType.MajorModuleBlueprint:
			case ItemType.MinorModuleSupportBlueprint:
			case ItemType.MinorModuleOffenseBlueprint:
			case ItemType.MinorModuleDebuffBlueprint:
			case ItemType.ItemHero:
			case ItemType.Chest:
				audioEventService.Play2DEvent((StaticString)"Master/Jingles/Treasure");
				break;
		}
	}

	/// <summary>
	/// Returns quietly when the pool yields no name. The hero appears one unit above the room
	/// center, and the event text has $HeroName replaced with the hero's localized name.
	/// </summary>
	private void SpawnHero(Room spawnRoom, StaticString eventType)
	{
		Diagnostics.Log("Spawning hero in " + spawnRoom.name);

		StaticString newHeroConfigName = PickRandomHeroConfigNameFromPool();
		if (newHeroConfigName == null)
		{
			// Carrousel empty
			return;
		}

		GameObject squadMemberGO = (GameObject) Instantiate(heroPfb, spawnRoom.CenterPosition + Vector3.up, Quaternion.identity);
		AddDynamicElementForScaling(squadMemberGO.transform);
		Hero squadMember = squadMemberGO.GetComponent<Hero>();
		squadMember.Init(newHeroConfigName, true, 1, null, true);

		GuiElement guiElement;
		IGuiService guiService = Services.GetService<IGuiService>();
		Diagnostics.Assert(guiService != null);
		if (guiService.GuiPanelHelper.TryGetGuiElement(eventType, out guiElement))
		{
			EnqueueEventNotification(eventType, AgeLocalizer.Instance.LocalizeString(guiElement.Title).Replace("$HeroName", squadMember.LocalizedName));
		}

		IAudioEventService audioEventService = Services.GetService<IAudioEventService>();
		audioEventService.Play2DEvent((StaticString) "Master/Jingles/Hero");
	}

	/// <summary>
	/// The spawned NPC is read as an NPCMerchant. The event text has $NPCName replaced with the
	/// NPC's localized title, or with an empty string when there is no GUI entry for it.
	/// </summary>
	private void SpawnNPC(Room spawnRoom, StaticString eventType)
	{
		Diagnostics.Log("Spawning NPC in " + spawnRoom.name);

		NPCConfig npcConfig = MaxedProbabilityConfig.PickLimitedRandomElement<NPCConfig>(spawnRoom.OpeningNumber, spawnRoom.FloorSurface, 0);
		if (npcConfig == null)
		{
			return;
		}

		GameObject npcPfb = GetNPCPrefab(npcConfig);
		GameObject npcGO = (GameObject) Instantiate(npcPfb, spawnRoom.CenterPosition + Vector3.up, Quaternion.identity);
		AddDynamicElementForScaling(npcGO.transform);

		NPCMerchant npcMerchant = npcGO.GetComponent<NPCMerchant>();
		npcMerchant.Init(npcConfig, spawnRoom, true);

		GuiElement guiElement;
		IGuiService guiService = Services.GetService<IGuiService>();
		string npcName = string.Empty;
		if (guiService != null && guiService.GuiPanelHelper.TryGetGuiElement(npcMerchant.Config.Name, out guiElement))
		{
			npcName = AgeLocalizer.Instance.LocalizeString(guiElement.Title);
		}

		string notificationMessage = string.Empty;
		if (guiService != null && guiService.GuiPanelHelper.TryGetGuiElement(eventType, out guiElement))
		{
			notificationMessage = AgeLocalizer.Instance.LocalizeString(guiElement.Title);
		}

		EnqueueEventNotification(eventType, AgeLocalizer.Instance.LocalizeString(notificationMessage).Replace("$NPCName", npcName));
	}

	/// <summary>
	/// One exit-wave tick. It rolls a wave count, shuffles openedRooms in place and spawns one
	/// squad per eligible room until that many squads exist; each room rolls its own difficulty.
	/// Uninitialized, occupied and powered rooms are skipped, so fewer squads than rolled may
	/// appear, and no notification is sent when none spawn.
	/// </summary>
	private void SpawnExitWave()
	{
		ExitWaveConfig exitWaveConfig = GetLevelConfig().ExitWaveConfig;

		StaticString waveEventType = SimulationProperties.MobWavesDungeonEvent;

		// The rolled value is rounded, and halves go to the even neighbour; for example, 2.5
		// becomes 2.
		int count = Mathf.RoundToInt(exitWaveConfig.WaveCount.GetRandomValueInRange());

		Diagnostics.Log("[SpawnExitWave] Count=" + count);
		if (count < 1)
		{
			return;
		}

		int squadCount = 0;
		openedRooms.Shuffle();
		foreach (Room room in openedRooms)
		{
			if (!room.IsInitialized || room.IsOccupied() || room.IsPowered)
			{
				// Powered rooms will never be spawned with monsters
				continue;
			}

			int roomDifficultyValue = Mathf.RoundToInt(exitWaveConfig.WaveDifficulty.GetRandomValueInRange());
			int unitsSpawned = SpawnMobs(room, roomDifficultyValue, true, null, exitWaveConfig.EligibleMobs);
			if (unitsSpawned > 0)
			{
				DisplayOffscreenMarker(room.CenterPosition, waveMarkerDisplayDuration, waveIconAnim);
				squadCount++;

				if (squadCount >= count)
				{
					break;
				}
			}
		}

		if (squadCount > 0)
		{
			GuiElement guiElement;
			IGuiService guiService = Services.GetService<IGuiService>();
			string notificationMessage = string.Empty;
			if (guiService != null && guiService.GuiPanelHelper.TryGetGuiElement(waveEventType, out guiElement))
			{
				notificationMessage = AgeLocalizer.Instance.LocalizeString(guiElement.Title);
			}

			EnqueueEventNotification(waveEventType, AgeLocalizer.Instance.LocalizeString(notificationMessage).Replace("$WaveCount", squadCount.ToString()));
		}
	}

	/// <summary>
	/// Dungeon-event wave spawner with the same room rules as SpawnExitWave. The count and the
	/// difficulty come from the opening room's configs, and the opening room itself is excluded.
	/// </summary>
	private void SpawnWaves(Room openingRoom, StaticString eventType)
	{
		DungeonLevelConfig levelConfig = GetLevelConfig();

		int count = levelConfig.WaveCountConfig.GetValue(openingRoom.OpeningNumber, openingRoom.FloorSurface);
		Diagnostics.Log("Spawning " + count + " waves... (excludeRoom=" + openingRoom.name + ")");
		if (count < 1)
		{
			return;
		}

		int squadCount = 0;
		openedRooms.Shuffle();
		foreach (Room room in openedRooms)
		{
			if (room == openingRoom)
			{
				continue;
			}

			if (!room.IsInitialized || room.IsOccupied() || room.IsPowered)
			{
				// Powered rooms will never be spawned with monsters
				continue;
			}

			int unitsSpawned = SpawnMobs(room, levelConfig.WaveDifficultyConfig.GetValue(openingRoom.OpeningNumber, openingRoom.FloorSurface), true);
			if (unitsSpawned > 0)
			{
				DisplayOffscreenMarker(room.CenterPosition, waveMarkerDisplayDuration, waveIconAnim);
				squadCount++;

				if (squadCount >= count)
				{
					break;
				}
			}
		}

		if (squadCount > 0)
		{
			GuiElement guiElement;
			IGuiService guiService = Services.GetService<IGuiService>();
			string notificationMessage = string.Empty;
			if (guiService != null && guiService.GuiPanelHelper.TryGetGuiElement(eventType, out guiElement))
			{
				notificationMessage = AgeLocalizer.Instance.LocalizeString(guiElement.Title);
			}

			EnqueueEventNotification(eventType, AgeLocalizer.Instance.LocalizeString(notificationMessage).Replace("$WaveCount", squadCount.ToString()));
		}
	}

	/// <summary>
	/// Spends a difficulty budget on mobs in the room. The mob cap is MaxMobPerTile times the floor
	/// surface, rounded; for example, 0.5 × 9 = 4.5 rounds to 4. Each mob's class value is
	/// subtracted from the budget, and the loop stops at the cap, at a budget of 0 or below, or
	/// when no class is returned. For example, a budget of 10 with classes worth 4, 4 and 3 spawns
	/// three mobs and ends at -1.
	/// </summary>
	private int SpawnMobs(Room spawnRoom, int roomDifficultyValue, bool spawningWaves = false, StaticString eventType = null, string[] eligibleClasses = null)
	{
		Diagnostics.Log("Spawning a mob squad of difficulty " + roomDifficultyValue + " in " + spawnRoom.name);

		DungeonLevelConfig levelConfig = GetLevelConfig();
		int mobCount = 0;
		for (int maxMobPerTile = Mathf.RoundToInt(levelConfig.MaxMobPerTile * spawnRoom.FloorSurface); mobCount < maxMobPerTile && roomDifficultyValue > 0; mobCount++)
		{
			// eligibleClasses restricts the pick for exit waves; otherwise the unrestricted picker
			// is used with the same budget.
			MobClassConfig mobClassConfig = eligibleClasses != null ? MobClassConfig.PickMobClass(roomDifficultyValue, eligibleClasses) : MobClassConfig.PickRandomMobClass(roomDifficultyValue);
			if (mobClassConfig == null)
			{
				// cannot spawn anymore within this value constraint
				break;
			}

			GameObject mobGO = (GameObject) Instantiate(mobPfb, spawnRoom.CenterPosition + Vector3.up, Quaternion.identity);
			AddDynamicElementForScaling(mobGO.transform);
			Mob mob = mobGO.GetComponent<Mob>();
			mob.SetClass(mobClassConfig.Name);
			// Every mob, whether from a room event or a wave, receives the MobWaveMod descriptor
			// before Init.
			mob.AddDescriptor(GetDBDescriptorByName(SimulationProperties.MobWaveMod));
			mob.Init();

			roomDifficultyValue -= mobClassConfig.DifficultyValue;
		}

		// Only room-event spawns notify here; the wave spawners send one combined notification
		// instead.
		if (!spawningWaves && mobCount > 0)
		{
			GuiElement guiElement;
			IGuiService guiService = Services.GetService<IGuiService>();
			string notificationMessage = string.Empty;
			if (guiService != null && guiService.GuiPanelHelper.TryGetGuiElement(eventType, out guiElement))
			{
				notificationMessage = AgeLocalizer.Instance.LocalizeString(guiElement.Title);
			}

			EnqueueEventNotification(eventType, AgeLocalizer.Instance.LocalizeString(notificationMessage));
		}

		return mobCount;
	}

	/// <summary>
	/// Makes the room an exit by adding a crystal slot flagged as an exit, then sends the
	/// notification and plays the exit jingle.
	/// </summary>
	private void SpawnExit(Room spawnRoom, StaticString eventType)
	{
		Diagnostics.Log("Spawning an exit in " + spawnRoom.name);

		spawnRoom.AddCrystalSlot(true);

		GuiElement guiElement;
		IGuiService guiService = Services.GetService<IGuiService>();
		string notificationMessage = string.Empty;
		if (guiService != null && guiService.GuiPanelHelper.TryGetGuiElement(eventType, out guiElement))
		{
			notificationMessage = AgeLocalizer.Instance.LocalizeString(guiElement.Title);
		}

		EnqueueEventNotification(eventType, AgeLocalizer.Instance.LocalizeString(notificationMessage));

		IAudioEventService audioEventService = Services.GetService<IAudioEventService>();
		audioEventService.Play2DEvent((StaticString) "Master/Jingles/Exit");
	}
	
	/// <summary>
	/// Shows both markers with a displayDuration of -1 and keeps the crystal marker so that
	/// UpdateCrystalTfm can retarget it.
	/// </summary>
	public void DisplayCrystalAndExitOffscreenMarkers(Transform exitTfm)
	{
		crystalMarker = DisplayOffscreenMarker(crystalTfm, -1, crystalIconAnim);
		DisplayOffscreenMarker(exitTfm.position, -1, exitIconAnim);
	}

	/// <summary>
	/// Repeating tick started at level start. It does nothing while the crystal is unplugged or the
	/// VFX count is at the cap. Otherwise it sends pulses from the start room's crystal slot to
	/// powered rooms; for example, a cap of 5 with 3 live VFX and 4 powered rooms gives min(2, 4) =
	/// 2 pulses.
	/// </summary>
	private void PlayPowerPulse()
	{
		if (CurrentCrystalState == CrystalState.Unplugged)
		{
			// No thunder pulse anymore
			return;
		}

		if (RoomPowerVFX.VFXCount >= maxPowerPulseVFXCount)
		{
			// Already maxed
			return;
		}

		List<Room> pulsableRooms = new List<Room>(poweredRooms);

		int freeVfxCount = Mathf.Min(maxPowerPulseVFXCount - RoomPowerVFX.VFXCount, pulsableRooms.Count);

		for (int i = 0; i < freeVfxCount; i++)
		{
			GameObject pulseVFXGO = (GameObject) Instantiate(powerPulseVFXPfb, StartRoom.CrystalModuleSlot.transform.position, Quaternion.identity);
			AddDynamicElementForScaling(pulseVFXGO.transform);

			RoomPowerVFX roomPowerVFX = pulseVFXGO.GetComponent<RoomPowerVFX>();

			// Picks from a copy, so poweredRooms itself is not modified.
			Room room = pulsableRooms.PullRandom();

			Vector3 destination;
			// The target is the major module slot if there is one, otherwise a random minor slot,
			// otherwise the room center.
			if (room.MajorModuleSlot != null)
			{
				destination = room.MajorModuleSlot.transform.position;
			}
			else if (room.MinorModuleSlots.Count > 0)
			{
				destination = room.MinorModuleSlots.GetRandom().transform.position;
			}
			else
			{
				destination = room.CenterPosition;
			}

			roomPowerVFX.Init(destination);
		}
	}
}
