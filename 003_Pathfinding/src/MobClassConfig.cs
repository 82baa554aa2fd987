using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;

/// <summary>
/// Mob class with a difficulty cost, picked at random among the classes that fit within a
/// difficulty budget.
/// </summary>
public class MobClassConfig : IDatatableElement
{
    /// <summary>
    /// Name of a mob class config
    /// </summary>
    [XmlIgnore]
    public StaticString Name { get; private set; }

    /// <summary>
    /// [Serialization usage only]
    /// </summary>
    [XmlAttribute("Name")]
    public string XmlSerializableName
    {
        get
        {
            // Name is a StaticString, so the XML name goes through this string bridge both when
            // read and when written.
            return this.Name;
        }
        set
        {
            this.Name = value;
        }
    }

    /// <summary>
    /// Gets or sets the DifficultyValue value
    /// </summary>
    [XmlAttribute("DifficultyValue")]
    public int DifficultyValue { get; private set; }
    
    /// <summary>
    /// Path of the death SFX
    /// </summary>
    [XmlAttribute("DeathSFXPath")]
    public string DeathSFXPath { get; private set; }

    #region Methods

    /// <summary>
    /// Picks a mob class by difficulty value
    /// </summary>
    /// <param name="maxDifficulty">Maximum difficulty</param>
    /// <returns>An element of the mob class database</returns>
    public static MobClassConfig PickRandomMobClass(int maxDifficulty)
    {
		// Create a list for valid mobs
		List<MobClassConfig> validMobClasses = new List<MobClassConfig>();

		// Get database of mob classes
		IDatabase<MobClassConfig> mobClassConfigDataBase = Databases.GetDatabase<MobClassConfig>(false);

		// Add valid mob classes
		foreach (MobClassConfig mobClassConfig in mobClassConfigDataBase.GetValues())
		{
			// The budget is inclusive: a class costing exactly maxDifficulty can be picked.
			if (mobClassConfig.DifficultyValue <= maxDifficulty)
			{
				validMobClasses.Add(mobClassConfig);
			}
		}

		// Pick a class in valid mob classes
		if (validMobClasses.Count > 0)
		{
			// Each valid class has the same chance, whatever its difficulty.
			return validMobClasses[UnityEngine.Random.Range(0, validMobClasses.Count)];
		}

		// No valid mob class
		return null;
    }

    /// <summary>
    /// Like PickRandomMobClass, but the class name must also appear in eligibleClasses, compared
    /// ordinally and case-sensitively. Returns null when nothing qualifies.
    /// </summary>
    public static MobClassConfig PickMobClass(int maxDifficulty, string[] eligibleClasses)
    {
		// Create a list for valid mobs
		List<MobClassConfig> validMobClasses = new List<MobClassConfig>();

		// Get database of mob classes
		IDatabase<MobClassConfig> mobClassConfigDataBase = Databases.GetDatabase<MobClassConfig>(false);

		// Add valid mob classes
		foreach (MobClassConfig mobClassConfig in mobClassConfigDataBase.GetValues())
		{
			if (mobClassConfig.DifficultyValue <= maxDifficulty && System.Linq.Enumerable.Any(eligibleClasses, n => (string.CompareOrdinal(n, mobClassConfig.Name) == 0)))
			{
				validMobClasses.Add(mobClassConfig);
			}
		}

		// Pick a class in valid mob classes
		if (validMobClasses.Count > 0)
		{
			return validMobClasses[UnityEngine.Random.Range(0, validMobClasses.Count)];
		}
		// No valid mob class
		return null;
    }
    #endregion
}
