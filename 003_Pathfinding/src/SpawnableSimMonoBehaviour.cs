/*
 * Picks weighted random names of spawnable T entries from T's database, using SpawnProb as the
 * weight and MaxCount as a cap. The first pick for a T builds the cumulative thresholds, the total
 * weight and zeroed spawn counts. Later picks reuse these, so entries added to the database
 * afterwards are never drawn. Each successful pick increments that name's count.
 */
using System;
using System.Collections.Generic;

using Cyrotor;
using Cyrotor.Unity.Framework;

// Environment includes Mobs and Items, all of which are SpawnableElements
public abstract class SpawnableSimMonoBehaviour<T> : SimMonoBehaviour where T : SpawnableElement
{

    protected SpawnableSimMonoBehaviour()
    {

    }

    /// <summary>
    /// Static fields of a generic class exist once per closed type, and each table is also keyed by
    /// typeof(T). Here the keys are running totals that map to element names.
    /// </summary>
    private static Dictionary<Type, Dictionary<float, StaticString>> elementSpawnProbsByType = new Dictionary<Type, Dictionary<float, StaticString>>();
    private static Dictionary<Type, float> totalSpawnProbByType = new Dictionary<Type, float>();
    private static Dictionary<Type, Dictionary<StaticString, int>> spawnCountByType = new Dictionary<Type, Dictionary<StaticString, int>>();

    public static StaticString PickRandomElementName()
    {
        Type envType = typeof(T);
        IDatabase<T> database = Databases.GetDatabase<T>(false);

        if (!SpawnableSimMonoBehaviour<T>.elementSpawnProbsByType.ContainsKey(envType)
            || SpawnableSimMonoBehaviour<T>.elementSpawnProbsByType[envType] == null)
        {
            // Initialize static dictionaries
            SpawnableSimMonoBehaviour<T>.elementSpawnProbsByType[envType] = new Dictionary<float, StaticString>();
            SpawnableSimMonoBehaviour<T>.totalSpawnProbByType[envType] = 0f;
            SpawnableSimMonoBehaviour<T>.spawnCountByType[envType] = new Dictionary<StaticString, int>();

            foreach (T element in database.GetValues())
            {
                SpawnableSimMonoBehaviour<T>.totalSpawnProbByType[envType] += element.SpawnProb;
                SpawnableSimMonoBehaviour<T>.elementSpawnProbsByType[envType].Add(SpawnableSimMonoBehaviour<T>.totalSpawnProbByType[envType], element.Name);
                SpawnableSimMonoBehaviour<T>.spawnCountByType[envType].Add(element.Name, 0);
            }
        }

        float pick = UnityEngine.Random.Range(0f, SpawnableSimMonoBehaviour<T>.totalSpawnProbByType[envType]);
        StaticString elementName = null;

        foreach (KeyValuePair<float, StaticString> pair in SpawnableSimMonoBehaviour<T>.elementSpawnProbsByType[envType])
        {
            StaticString name = pair.Value;
            T element = database.GetValue(name);
            int maxCount = element.MaxCount;

            // A capped element keeps its weight band, so a draw inside it falls to the next
            // uncapped element with a higher threshold. With weights 2 and 3 and the first one
            // capped, a draw of 1.5 returns the second. If no uncapped element follows, the result
            // is null.
            if (maxCount >= 0 && SpawnableSimMonoBehaviour<T>.spawnCountByType[envType][name] >= maxCount)
            {
                continue;
            }

            if (pick <= pair.Key)
            {
                elementName = name;
                break;
            }
        }

        // Null means the draw fell only on capped bands, and the counts change only on a real
        // pick.
        if (elementName != null)
        {
            SpawnableSimMonoBehaviour<T>.spawnCountByType[envType][elementName]++;
        }
        return elementName;
    }
}
