using UnityEngine;

using Cyrotor;
using Cyrotor.Unity.Framework;

/// <summary>
/// Contains all the necessary save data for a given level.
/// This class is xml serialized.
/// </summary>
public class GameSaveData
{
  /// <summary>
  /// The game version that saved this data.
  /// When loading it for another version we may need to adapt.
  /// </summary>
  public Version GameVersion;

  /// <summary>
  /// Data that were used to generate the dungeon should be restored for reloading the level.
  /// </summary>
  public int DungeonGeneratorRandomSeed;

  #region Level

  /// <summary>
  /// Current level
  /// </summary>
  public int Level;

  /// <summary>
  /// Current turn
  /// </summary>
  public int Turn;

  /// <summary>
  /// Time since now spent on the current level
  /// </summary>
  public float CurrentLevelTime;  

  /// <summary>
  /// Amount of time spent on the dungeon from the beginning to now (in a floating point number)
  /// </summary>
  public float TotalTime;

  /// <summary>
  /// Kill count of all enemies since the beginning to now 
  /// </summary>
  public float KillCount;

  /// <summary>
  /// Opened door count since the beginning to now 
  /// </summary>
  public float OpenedDoorCount;

  #endregion

  #region Stocks
  /// <summary>
  /// Save the current food stock
  /// </summary>
  public float FoodStock;

  /// <summary>
  /// Save the current industry stock
  /// </summary>
  public float IndustryStock;

  /// <summary>
  /// Save the current dust stock
  /// </summary>
  public float DustStock;

  /// <summary>
  /// Save the current science stock
  /// </summary>
  public float ScienceStock;
  #endregion Stocks

  #region Camera
  /// <summary>
  /// Save the position of the camera
  /// </summary>
  public Vector3 CameraSupportPosition;
  #endregion Camera

  #region Dungeon

  #region Rooms (Only need to save necessary data, maybe this should be in DungeonSave)
  /// <summary>
  /// Contains the roomIds of the currently powered rooms.
  /// We can find the path between two constructed rooms and compare them with this array.
  /// </summary>
  public int[] PoweredRoomIDs;
  #endregion Rooms

  #region Doors (Only need to save necessary data, maybe this should be in DungeonSave)
  /// <summary>
  /// the contains all opened doors (for not respawning mobs, etc)
  /// </summary>
  public DoorOpeningData[] OpenedDoorIDsHistory;
  #endregion Doors

  #endregion Dungeon

  #region Heroes


  /// <summary>
  /// All heroes Names of the game (whatever the level) in a specific order.
  /// Used to retrieve the index of the selected Hero for the Dungeon selected Hero Property (which is in the HeroManager)
  /// </summary>
  public StaticString[] HeroConfigNamePool;

  /// <summary>
  /// Saved state for each hero, from which the hero sims are recreated.
  /// </summary>
  public HeroSaveData[] HeroesData;

  /// <summary>
  /// An index into HeroConfigNamePool, so the pool's order must stay stable between save and load.
  /// </summary>
  public int SelectedHeroIndex;
  #endregion Heroes

  #region Merchants
  public MerchantSaveData[] MerchantsData;
  #endregion Merchants

  #region Modules

  /// <summary>
  /// Contains necessary data about minor modules
  /// </summary>
  public MinorModuleSaveData[] MinorModulesData;

  /// <summary>
  /// Contains necessary data about major modules
  /// </summary>
  public MajorModuleSaveData[] MajorModulesData;
  #endregion Modules

  #region Inventory

  /// <summary>
  /// Contains necessary data about items that are inside decoration modules
  /// </summary>
  public InventoryItemSaveData[] GeneralInventoryItems;
  #endregion Inventory

  #region Loots

  /// <summary>
  /// Contains necessary data about Item Containers
  /// </summary>
  public LootItemSaveData[] LootItems;

  /// <summary>
  /// Contains necessary data about raw dusts in the ground
  /// </summary>
  public DustLootSaveData[] DustLoots;
  #endregion LootsItems

  #region Construction

  /// <summary>
  /// Contains the available BluePrints that the player can use in construction mode
  /// </summary>
  public BluePrintSaveData[] BluePrints;
  #endregion Construction

  #region Exits

  public ExitSaveData[] Exits;

  #endregion Exits

  #region Probalility

  /// <summary>
  /// Saved occurrence counts for probability configs, matched on TypeName and Name.
  /// </summary>
  public ProbabilityConfigOccurrenceCountData[] ProbabilityConfigOccurrenceCounts;

  /// <summary>
  /// Saved picked-element counts for maxed probability configs, also matched on TypeName and Name.
  /// </summary>
  public MaxedProbabilityConfigPickedElementCountData[] MaxedProbabilityConfigPickedElementCounts;

  #endregion Probability
}

/// <summary>
/// The necessary data to recreate a saved HeroSim
/// </summary>
public class HeroSaveData
{
  /// <summary>
  /// Save the Hero position to respawn him/her in a good location
  /// </summary>
  public Vector3 Position;

  /// <summary>
  /// Save the Hero Config (like MercenaryHero)
  /// </summary>
  public StaticString SimDescName;

  /// <summary>
  /// Save the Level of the hero sim
  /// </summary>
  public int Level;

  /// <summary>
  /// Save the Current Health point of the sim
  /// </summary>
  public float Health;

  /// <summary>
  /// Indicates whether the hero is recruited
  /// </summary>
  public bool IsRecruited;

  /// <summary>
  /// Write down the name and rarity of equiped items
  /// </summary>
  public HeroItemData[] Items;
}

public class HeroItemData
{
  public StaticString CategoryName;
  public StaticString ItemDescName;
  public StaticString RarityDescName;
}

public class MerchantSaveData
{
  public Vector3 Position;
  public float Health;
  /// <summary>
  /// Write down the name and rarity of equiped items
  /// </summary>
  public InventoryItemSaveData[] Items;
}

/// <summary>
/// The necessary data to recreate a saved module / construction
/// </summary>
public class ModuleSaveData
{
  /// <summary>
  /// Save the Config of the Module (like Forge)
  /// </summary>
  public StaticString SimDescName;

  public float Health;
}

/// <summary>
/// the necessarry data to recreate a saved minor module
/// </summary>
public class MinorModuleSaveData : ModuleSaveData
{
  /// <summary>
  /// Identifies the slot the minor module occupies, where major modules use a room ID.
  /// </summary>
  public int SlotID;
}

/// <summary>
/// The necessary data to recreate a saved major module
/// </summary>
public class MajorModuleSaveData : ModuleSaveData
{
  /// <summary>
  /// Save the ID of the room where the major module belongs to
  /// </summary>
  public int RoomID;
}

/// <summary>
/// The necessarry data to recreate a saved inventory item
/// </summary>
public class InventoryItemSaveData
{
  public StaticString ItemDescName;

  public StaticString RarityDescName;
}

/// <summary>
/// The necessarry data to recreate a saved item (loot or container content)
///</summary>
public class LootItemSaveData
{
  public Vector3 Position;

  public StaticString ItemName;

  public ItemType Type;

  /// <summary>
  /// In case of multiple treasure chest
  /// </summary>
  public InventoryItemSaveData[] ChestItems;

  /// <summary>
  /// The room that holds the loot, so it can be placed back in the same room.
  /// </summary>
  public int ParentRoomID;
}

public class DustLootSaveData
{
  public Vector3 Position;

  public float Amount;

  /// <summary>
  /// The room that holds this dust, so it can be placed back in the same room.
  /// </summary>
  public int ParentRoomID;
}

public class BluePrintSaveData
{
  public StaticString ModuleDescName;
}

public class ExitSaveData
{
  /// <summary>
  /// An exit is stored only by the ID of its room.
  /// </summary>
  public int RoomID;
}

public class ProbabilityConfigOccurrenceCountData
{
  public string TypeName;
  public string Name;
  public int Count;
}

public class MaxedProbabilityConfigPickedElementCountData
{
  public string TypeName;
  public StaticString Name;
  public int Count;
}
