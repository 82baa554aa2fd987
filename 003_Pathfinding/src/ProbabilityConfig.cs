/*
 * Weighted random selection for database-backed configs whose weights vary by dungeon depth range.
 * A pick keeps each element that is below its MaxOccurrenceCount and matches the level range, then
 * adds up their weights into ascending thresholds. It draws a float up to the total and returns
 * the first element whose threshold reaches it. Each successful pick increments a static count
 * keyed by type full name and element name, which lasts across picks until a reset method clears
 * it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

using UnityEngine;

using Cyrotor;
using Cyrotor.Unity.Framework;

public class ProbabilityConfig : DepthRangesConfig<ProbabilityWeightDepthRangeConfig>, IDatatableElement
{
    public ProbabilityConfig()
    {
        // -1 means no cap, because the occurrence filter only applies when MaxOccurrenceCount is 0
        // or more.
        MaxOccurrenceCount = -1;
    }

    #region OccurrenceCounts
    /// <summary>
    /// The outer key is the type's FullName and the inner key is the element Name. It is null until
    /// first touched, and again after ResetAllOccurrenceCounts.
    /// </summary>
    public static Dictionary<string, Dictionary<string, int>> OccurrenceCounts { get; private set; }
    #endregion

    #region attributes
    [XmlIgnore]
    public StaticString Name { get; private set; }

    [XmlAttribute("Name")]
    public string XmlSerializableName
    {
        get { return Name; }
        set { Name = value; }
    }

    [XmlAttribute("MaxOccurrenceCount")]
    public int MaxOccurrenceCount { get; private set; }
    #endregion


    #region static PickRandomElement
    /// <summary>
    /// Use when dungeon level of the opening can be neglected 
    /// </summary>
    public static T PickRandomElement<T>(int roomOpeningNumber = 0, int roomSurface = 0, int dungeonLevel = 0) where T : ProbabilityConfig
    {
        // Draws from every value in T's database, with dungeonLevel used as both bounds of the
        // range.
        IDatabase<T> database = Databases.GetDatabase<T>(false);
        return PickRandomElement<T>(database.GetValues(), roomOpeningNumber, roomSurface, dungeonLevel);
    }


    public static T PickRandomElementByLevelRange<T>(T[] elements, int roomOpeningNumber = 0, int roomSurface = 0, int dungeonLevelFrom = 0, int dungeonLevelTo = 0) where T : ProbabilityConfig
    {
        // Counts are kept per closed type T, so two subclasses with same-named elements are
        // tallied apart.
        Type elementType = typeof(T);
        string elementTypeFullName = elementType.FullName;

        // from random
        List<float> possibleElementValueThreholds = new List<float>();
        List<T> possibleElements = new List<T>();
        float totalElementValue = 0;

        foreach (T element in elements)
        {
            //if there is a max count and the element has been spawn as much as it could 
            if (element.MaxOccurrenceCount >= 0 && ProbabilityConfig.GetOccurrenceCount(elementTypeFullName, element.Name) >= element.MaxOccurrenceCount)
            {
                continue;
            }

            // filter element based on level range
            if (!element.IsMatching(dungeonLevelFrom, dungeonLevelTo))
            {
                continue;
            }

            // Example: weights 2, 3 and 5 give thresholds 2, 5 and 10, and a draw of 4.2 lands on
            // the second element.
            totalElementValue += element.GetValue(roomOpeningNumber, roomSurface, 0, dungeonLevelFrom, dungeonLevelTo);
            possibleElementValueThreholds.Add(totalElementValue);
            possibleElements.Add(element);
        }
        
        // With no candidates the total is 0, so the draw is 0 and the empty threshold list yields
        // nothing.
        float pick = UnityEngine.Random.Range(0f, totalElementValue);
        T elementPick = null;

        for (int i = 0; i < possibleElementValueThreholds.Count; ++i)
        {
            float threshold = possibleElementValueThreholds[i];

            // A tie goes to the earlier element, so a zero-weight element after a weighted one
            // shares that threshold and is never chosen.
            if (pick <= threshold)
            {
                elementPick = possibleElements[i];
                break;
            }
        }

        // Reached when no element passed the cap and level filters.
        if (elementPick == null)
        {
            Diagnostics.LogError("Failed to pick an element using probability values");
            return null;
        }

        // Only a successful pick is counted.
        ProbabilityConfig.IncOccurrenceCount(elementTypeFullName, elementPick.Name);
        return elementPick;
    }

    /// <summary>
    /// Use when dungeon level of the opening is relevant 
    /// </summary>
    public static T PickRandomElement<T>(T[] elementArray, int roomOpeningNumber = 0, int roomSurface = 0, int dungeonLevel = 0) where T : ProbabilityConfig
    {
        return PickRandomElementByLevelRange<T>(elementArray, roomOpeningNumber, roomSurface, dungeonLevel, dungeonLevel);
    }
    #endregion

    #region dictionary utils
    /// <summary>
    /// Creates the outer dictionary, the type entry and a zero count on demand, so the get,
    /// increment and set helpers always find their key.
    /// </summary>
    private static void AssetOccurrenceCountIsDefined(string typeName, string name)
    {
        if (OccurrenceCounts == null)
        {
            OccurrenceCounts = new Dictionary<string, Dictionary<string, int>>();
        }

        if (!OccurrenceCounts.ContainsKey(typeName))
        {
            OccurrenceCounts.Add(typeName, new Dictionary<string, int>());
        }

        if (!OccurrenceCounts[typeName].ContainsKey(name))
        {
            OccurrenceCounts[typeName].Add(name, 0);
        }
    }

    private static int GetOccurrenceCount(string typeName, string name)
    {
        ProbabilityConfig.AssetOccurrenceCountIsDefined(typeName, name);
        return OccurrenceCounts[typeName][name];
    }

    private static void IncOccurrenceCount(string typeName, string name)
    {
        ProbabilityConfig.AssetOccurrenceCountIsDefined(typeName, name);
        OccurrenceCounts[typeName][name]++;
    }


    /// <summary>
    /// Overwrites the count; a value at or above the element's MaxOccurrenceCount keeps it out of
    /// later picks.
    /// </summary>
    public static void SetOccurrenceCount(string typeName, string name, int count)
    {
        AssetOccurrenceCountIsDefined(typeName, name);
        OccurrenceCounts[typeName][name] = count;
    }


    public static void ResetAllOccurrenceCounts()
    {
        OccurrenceCounts = null;
    }

    public static void ResetOccurrenceCountsByType<T>() where T : ProbabilityConfig
    {
        Type elementType = typeof(T);
        string elementTypeFullName = elementType.FullName;
        // Uses typeof(T).FullName, so only counts recorded under exactly that type are dropped,
        // not those of its subclasses.
        if (ProbabilityConfig.OccurrenceCounts != null && ProbabilityConfig.OccurrenceCounts.ContainsKey(elementTypeFullName))
            ProbabilityConfig.OccurrenceCounts.Remove(elementTypeFullName);
    }
    #endregion
}
