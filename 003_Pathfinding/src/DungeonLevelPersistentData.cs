/*
 * Holds plain data kept for a dungeon level: resource stocks, time and counters, heroes with their
 * items grouped by category name, and blueprints.
 */
using System.Collections.Generic;
using Cyrotor;

public class DungeonLevelPersistentData
{
  public float FoodStock;
  public float IndustryStock;
  public float ScienceStock;
  public float TotalTime;
  public float KillCount;
  public float OpenedDoorCount;

  public List<HeroPersistentData> Heroes = new List<HeroPersistentData>();
  public List<BluePrintPersistentData> BluePrints = new List<BluePrintPersistentData>();
}

public class HeroPersistentData
{
  public StaticString HeroDescName;
  public int Level;
  public Dictionary<StaticString, List<ItemPersistentData>> ItemsByCategory = new Dictionary<StaticString, List<ItemPersistentData>>();

  /// <summary>
  /// Creates the category's list the first time the category is seen, then appends. Duplicate items
  /// are kept.
  /// </summary>
  public void AddItemData(StaticString categoryName, ItemPersistentData itemData)
  {
    if (!ItemsByCategory.ContainsKey(categoryName))
    {
      ItemsByCategory.Add(categoryName, new List<ItemPersistentData>());
    }

    ItemsByCategory[categoryName].Add(itemData);
  }
}

public class BluePrintPersistentData
{
  public StaticString ModuleDescName;
}

public class ItemPersistentData
{
  public StaticString ItemDescName;
  public StaticString RarityDescName;
}
