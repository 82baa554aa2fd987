/*
 * Holds the shared StaticString keys that simulation code uses for descriptor types, hero and mob
 * stats, item and resource values, difficulty, and dungeon or room event kinds. Each field is
 * static readonly and is created once when the class initialises. Callers therefore share one
 * instance instead of writing the text again.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;

public static class SimulationProperties
{
    // Simulation descriptor 
    public static readonly StaticString SimDescTypeClass = "Class";
    /// <summary>
    /// Descriptor type keys: their text is the field name without the SimDescType prefix.
    /// </summary>
    public static readonly StaticString SimDescTypeHero = "Hero";
    public static readonly StaticString SimDescTypeRoom = "Room";
    public static readonly StaticString SimDescTypeMob = "Mob";
    public static readonly StaticString SimDescTypeItem = "Item";
    public static readonly StaticString SimDescTypeItemHero = "ItemHero";
    public static readonly StaticString SimDescTypeMajorModule = "MajorModule";
    /// <summary>
    /// The three minor module descriptor types differ only by suffix: Support, Offense and Debuff.
    /// </summary>
    public static readonly StaticString SimDescTypeMinorModule_Support = "MinorModule_Support";
    public static readonly StaticString SimDescTypeMinorModule_Offense = "MinorModule_Offense";
    public static readonly StaticString SimDescTypeMinorModule_Debuff = "MinorModule_Debuff";

    // Hero & Mob
    public static readonly StaticString MaxHealth = "MaxHealth";
    public static readonly StaticString HealthBarHeight = "HealthBarHeight";
    public static readonly StaticString Defense = "Defense";
    public static readonly StaticString MoveSpeed = "MoveSpeed";
    /// <summary>
    /// A separate key from MoveSpeed, so the two can hold different values.
    /// </summary>
    public static readonly StaticString MoveSpeedReal = "MoveSpeedReal";
    public static readonly StaticString AttackRange = "AttackRange";
    public static readonly StaticString AttackPower = "AttackPower";
    public static readonly StaticString AttackHitCount = "AttackHitCount";
    public static readonly StaticString AttackCooldown = "AttackCooldown";
    public static readonly StaticString DustLootAmount = "DustLootAmount";
    public static readonly StaticString DustLootProbability = "DustLootProbability";
    public static readonly StaticString Wit = "Wit";
    public static readonly StaticString ReparationRate = "ReparationRate";
    /// <summary>
    /// The support and debuff effect keys mirror the minor module categories declared above.
    /// </summary>
    public static readonly StaticString SupportHealingEffect = "SupportHealingEffect";
    public static readonly StaticString SupportBoosterEffect = "SupportBoosterEffect";
    public static readonly StaticString SupportSonarEffect = "SupportSonarEffect";
    public static readonly StaticString DebuffSpeedReducerEffect = "DebuffSpeedReducerEffect";

    // Item
    public static readonly StaticString StayInRoom = "StayInRoom";
    public static readonly StaticString HealthRegen = "HealthRegen";
    /// <summary>
    /// Each of Food, Industry, Dust and Science follows one pattern: a current value, Min and Max
    /// keys, an Init...Stock key and a ...Prod rate.
    /// </summary>
    public static readonly StaticString Food = "Food";
    public static readonly StaticString MinFood = "MinFood"; // [Bank][Armory] 
    public static readonly StaticString MaxFood = "MaxFood"; // [Bank][Armory] 
    public static readonly StaticString Industry = "Industry";
    public static readonly StaticString MinIndustry = "MinIndustry"; // [Bank][Armory]
    public static readonly StaticString MaxIndustry = "MaxIndustry"; // [Bank][Armory]
    public static readonly StaticString Dust = "Dust";
    public static readonly StaticString MinDust = "MinDust"; 
    public static readonly StaticString MaxDust = "MaxDust"; // [Bank][Armory]
    public static readonly StaticString Science = "Science";
    public static readonly StaticString MinScience = "MinScience";
    public static readonly StaticString MaxScience = "MaxScience"; // [Bank][Armory]
    /// <summary>
    /// Init...Stock keys exist for all four resources, but only InitDustStock carries a tag.
    /// </summary>
    public static readonly StaticString InitFoodStock = "InitFoodStock";
    public static readonly StaticString InitIndustryStock = "InitIndustryStock";
    public static readonly StaticString InitDustStock = "InitDustStock"; // [Bank][Armory]
    public static readonly StaticString InitScienceStock = "InitScienceStock";
    public static readonly StaticString FoodProd = "FoodProd";
    public static readonly StaticString IndustryProd = "IndustryProd";
    public static readonly StaticString DustProd = "DustProd";
    public static readonly StaticString ScienceProd = "ScienceProd";
    public static readonly StaticString RoomPowerDustCost = "RoomPowerDustCost";
    public static readonly StaticString DustHealthValue = "DustHealthValue"; // [Armory]
    /// <summary>
    /// A separate key from MaxDust.
    /// </summary>
    public static readonly StaticString MaxDustStock = "MaxDustStock"; // for Epidemy
    public static readonly StaticString OperateWit = "OperateWit"; // [Bunker]
    public static readonly StaticString RepairWit = "RepairWit"; // [Bunker]
    public static readonly StaticString WeaponSlot = "WeaponSlot"; // [Bank][Armory]
    public static readonly StaticString ArmorSlot = "ArmorSlot"; // [Bank][Armory]
    public static readonly StaticString HeadSlot = "HeadSlot"; // [Bank][Armory]
    public static readonly StaticString Cost = "Cost"; // [Bank][Armory] display-only for instant use item
    public static readonly StaticString SellingCost = "SellingCost"; // [Bank][Armory] display-only for instant use item

    // DungeonLeval
    public static readonly StaticString InitHeroCount = "InitHeroCount";
    
    // Difficulty
    public static readonly StaticString HeroHasCrystal = "HeroHasCrystal";
    /// <summary>
    /// The key text is just Normal, unlike most fields here, whose text matches their name.
    /// </summary>
    public static readonly StaticString GameDifficultyNormal = "Normal";
    /// <summary>
    /// The text has an underscore, MajorModule_Crystal, though the field name has none.
    /// </summary>
    public static readonly StaticString MajorModuleCrystal = "MajorModule_Crystal";

    //RoomEvent & Wave Mod
    public static readonly StaticString MobWaveMod = "Mob_WaveMod";

    //DungeonEvent 
    public static readonly StaticString DungeonEvent = "DungeonEvent";
    public static readonly StaticString RoomEvent = "RoomEvent";
    public static readonly StaticString DungeonAndRoomEvent = "DungeonAndRoomEvent";
    /// <summary>
    /// Event kind keys drop the field's suffix from their text, so MobWavesDungeonEvent is MobWaves
    /// and ExitRoomEvent is Exit.
    /// </summary>
    public static readonly StaticString MobWavesDungeonEvent = "MobWaves";
    public static readonly StaticString MobsRoomEvent = "Mobs";
    /// <summary>
    /// Same text as SimDescTypeItem, just as HeroRoomEvent matches SimDescTypeHero, so the text
    /// alone can't tell an item event key from the item descriptor type.
    /// </summary>
    public static readonly StaticString ItemRoomEvent = "Item";
    public static readonly StaticString HeroRoomEvent = "Hero";
    public static readonly StaticString NPCRoomEvent = "NPC";
    public static readonly StaticString ExitRoomEvent = "Exit";
}
