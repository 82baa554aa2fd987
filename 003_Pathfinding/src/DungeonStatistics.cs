using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Cyrotor;
using Cyrotor.Endless;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;

/// <summary>
/// Per-level statistics keyed by name; a missing stat reads as zero.
/// </summary>
public class DungeonStatistics : IEnumerable<KeyValuePair<StaticString, float>>
{
  Dictionary<StaticString, float> statictics;

  public static readonly StaticString Stat_LevelTime = "DungeonStatistics_LevelTime";
  public static readonly StaticString Stat_TotalTime = "DungeonStatistics_TotalTime";
  public static readonly StaticString Stat_KillCount = "DungeonStatistics_KillCount";
  public static readonly StaticString Stat_OpenedDoorCount = "DungeonStatistics_OpenedDoorCount";

  public DungeonStatistics()
  {
    statictics = new Dictionary<StaticString, float>();

    // Set Default
    Reset();
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }

  /// <summary>
  /// Number of statistics recorded
  /// </summary>
  public int Count
  {
    get { return statictics.Count; }
  }

  /// <summary>
  /// Reset statistics for the current level.
  /// </summary>
  public void Reset()
  {
    // Clearing first drops stats that have no matching gui element, so after a reset only prefixed
    // entries remain, each at zero.
    statictics.Clear();

    // Find all guiElements starting with stat                
    IDatabase<GuiElement> guiElementDb = Databases.GetDatabase<GuiElement>();
    foreach (GuiElement element in guiElementDb.GetValues())
    {
      // Any gui element whose name starts with "DungeonStatistics_" is treated as a stat and
      // seeded with zero.
      if (element != null && element.Name.ToString().StartsWith("DungeonStatistics_"))
      {
        SetStat(element.Name, 0);
        Diagnostics.Log("[DungeonStatistics] Reset '{0}' to default its default value.", element.Name);
      }
    }
  }


  /// <summary>
  /// Set a statistic to a given level value
  /// </summary>
  /// <param name="statName">Name of the statistic</param>
  /// <param name="value">Value of the statistic</param>
  public void SetStat(StaticString statName, float value = 0)
  {
    if (statictics.ContainsKey(statName))
    {
      statictics[statName] = value;
    }
    else
    {
      statictics.Add(statName, value);
    }
  }

  /// <summary>
  /// Increment a statistic by a given value (or 1 if not specified)
  /// </summary>
  /// <param name="statName">Name of the statistic</param>
  /// <param name="value">Value to add to the statistic. Offset default to 1</param>
  public void IncrementStat(StaticString statName, float value = 1)
  {
    // Incrementing an unknown stat creates it with the increment as its value, as though it began
    // at zero.
    if (statictics.ContainsKey(statName))
    {
      statictics[statName] += value;
    }
    else
    {
      statictics.Add(statName, value);
    }
  }

  /// <summary>
  /// Retrieve the value of a statistic
  /// </summary>
  /// <param name="statName">Name of the statistic</param>
  /// <returns>Current value of the statictic</returns>
  public float GetStat(StaticString statName)
  {
    // Returns zero for unknown names rather than throwing, so callers need not check first.
    if (statictics.ContainsKey(statName))
    {
      return statictics[statName];
    }
    else
    {
      return 0;
    }
  }

  /// <summary>
  /// Returns an enumerator that iterates through the statictics for debugging or transfer
  /// </summary>
  /// <returns>Iterator value. Key is the name of the statistic, Value is the value of the statistic</returns>
  public IEnumerator<KeyValuePair<StaticString, float>> GetEnumerator()
  {
    return statictics.GetEnumerator();
  }

  /// <summary>
  /// Outputs the statistics as readable text for debugging purposes.
  /// </summary>
  /// <returns>Formatted string with all the statistic as readable text.</returns>
  public override string ToString()
  {
    // Output has one "name=value" line per stat, in dictionary order.
    return statictics.Aggregate(string.Empty, (current, kvp) => current + kvp.Key + "=" + kvp.Value + "\n");
  }
}
