using System.Collections.Generic;
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;

/// <summary>
/// Class that describes the base class for an element with a max count
/// </summary>
public class MaxedProbabilityConfig : ProbabilityConfig
{
    #region Static properties

    /// <summary>
    /// Dictionary containing all the picked element counts
    /// Key1 = Type of probability config
    /// Key2 = Name of the probability config's element
    /// Value = number of times the element has been picked
    /// </summary>
    public static Dictionary<string, Dictionary<StaticString, int>> PickedElementCounts { get; private set; }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the MaxCount property
    /// </summary>
    [XmlAttribute("MaxCount")]
    public int MaxCount { get; private set; }

    #endregion

    #region Static methods

    /// <summary>
    /// Picks a random element in a probability config with an incrementable count
    /// </summary>
    /// <typeparam name="T">Probability config type</typeparam>
    /// <param name="roomOpeningNumber">Room opening number</param>
    /// <param name="roomSurface">Room surface</param>
    /// <returns>Picked element</returns>
    public static T PickLimitedRandomElement<T>(int roomOpeningNumber = 0, int roomSurface = 0, int dungeonLevel = 0)
        where T : MaxedProbabilityConfig
    {
        #region Step 1) Types

        // Generic type
        System.Type genericType = typeof(T);

        // Full name of the type
        string typeName = genericType.FullName;

        // Assert that the dictionaries are initialized
        MaxedProbabilityConfig.AssetPickedElementCountIsDefined(typeName);

        #endregion

        #region Step 2) Config

        // Get the database of all probability configs
        IDatabase<T> probabilityConfigDatabase = Databases.GetDatabase<T>(false);

        // Get all probability configs
        T[] probabilityConfigs = probabilityConfigDatabase.GetValues();

        #endregion

        #region Step 3) Hidden element list

        // List that contains all visible elements which is different from the parameter probability configs (if one hides another)
        List<T> visibleProbabilityConfigs = new List<T>();

        // Loop on all probability configs
        foreach (T probabilityConfig in probabilityConfigs)
        {
            // Create a new key in the picked element test case
            if (!PickedElementCounts[typeName].ContainsKey(probabilityConfig.Name))
            {
                // Each name is registered at 0 the first time it is seen, so the lookup below
                // never throws.
                PickedElementCounts[typeName].Add(probabilityConfig.Name, 0);
            }

            // If the probability is not pickable
            if (probabilityConfig.MaxCount >= 0 && PickedElementCounts[typeName][probabilityConfig.Name] >= probabilityConfig.MaxCount)
            {
                // A negative MaxCount means unlimited; otherwise an element is dropped once it has
                // been picked MaxCount times.
                continue;
            }
            visibleProbabilityConfigs.Add(probabilityConfig);
        }
        if (visibleProbabilityConfigs.Count < 1)
        {
            Diagnostics.LogWarning("No more pickable " + genericType.ToString());
            // Returns null once every element has reached its cap.
            return null;
        }

        #endregion

        #region Step 4) Random number

        // Pick a random element in the array
        T chosenProbabilityConfig = ProbabilityConfig.PickRandomElement<T>(visibleProbabilityConfigs.ToArray(), roomOpeningNumber, roomSurface, dungeonLevel);

        // Ad one to the test case
        PickedElementCounts[typeName][chosenProbabilityConfig.Name]++;

        // Counts are keyed by the full type name and the element name, and persist until
        // ResetAllPickedElementCounts.
        return chosenProbabilityConfig;

        #endregion
    }

    /// <summary>
    /// Reset all picked element counts to 0
    /// </summary>
    public static void ResetAllPickedElementCounts()
    {
        // Clearing the whole table is enough, because the next pick or SetPickedElementCount
        // rebuilds it empty.
        MaxedProbabilityConfig.PickedElementCounts = null;
    }

    /// <summary>
    /// Asserts that all picked element counts are defined
    /// </summary>
    /// <param name="typeName">Type name to assert if container is defined</param>
    private static void AssetPickedElementCountIsDefined(string typeName)
    {
        // Assert that the dictionaries are initialized
        if (MaxedProbabilityConfig.PickedElementCounts == null)
        {
            // Builds the table lazily, so it exists again after a reset.
            MaxedProbabilityConfig.PickedElementCounts = new Dictionary<string, Dictionary<StaticString, int>>();
        }
        if (!MaxedProbabilityConfig.PickedElementCounts.ContainsKey(typeName))
        {
            MaxedProbabilityConfig.PickedElementCounts.Add(typeName, new Dictionary<StaticString, int>());
        }
    }

    /// <summary>
    /// Asserts that all picked element counts are defined and ask for a probability config
    /// </summary>
    /// <param name="typeName">Type name to assert if container is defined</param>
    /// <param name="name">Probability config name</param>
    private static void AssetPickedElementCountIsDefined(string typeName, StaticString name)
    {
        // Assert that the dictionaries are initialized
        MaxedProbabilityConfig.AssetPickedElementCountIsDefined(typeName);
        if (!MaxedProbabilityConfig.PickedElementCounts[typeName].ContainsKey(name))
        {
            MaxedProbabilityConfig.PickedElementCounts[typeName].Add(name, 0);
        }
    }

    /// <summary>
    /// Overwrites one count directly, creating the entry if needed; a count at or above MaxCount
    /// makes that element unpickable.
    /// </summary>
    public static void SetPickedElementCount(string typeName, StaticString name, int count)
    {
        AssetPickedElementCountIsDefined(typeName, name);
        MaxedProbabilityConfig.PickedElementCounts[typeName][name] = count;
    }


    #endregion
}
