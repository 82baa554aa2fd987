/*
 * Holds a hero item's configuration loaded by XmlSerializer: its rarity table, a category and type
 * reference, and an attack type name. Each string XML attribute is stored in a StaticString
 * property. GetEquipmentCategoryAndType resolves the category and type through the
 * ItemHeroCategoryConfig database. The rarity lookups return null in place of the Common rarity,
 * so null stands both for Common and for no result.
 */
using System;
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;
using UnityEngine;

public class ItemHeroConfig : ItemConfig
{
    #region ItemHeroCategoryParameters
    public class ItemHeroCategoryParameters
    {
        #region Properties
        /// <summary>
        /// XmlSerializer reads and writes this string. The setter stores it in CategoryName through
        /// the implicit string-to-StaticString conversion that the assignment relies on.
        /// </summary>
        [XmlAttribute("Name")]
        public string XmlSerializableCategoryName
        {
            get { return CategoryName; }
            set { CategoryName = value; }
        }

        [XmlIgnore()]
        public StaticString CategoryName { get; private set; }

        [XmlAttribute("Type")]
        public string XmlSerializableTypeName
        {
            get { return TypeName; }
            set { TypeName = value; }
        }

        [XmlIgnore()]
        public StaticString TypeName { get; private set; }
        #endregion

        /// <summary>
        /// Names must be equal. A null TypeName on either side acts as a wildcard: a type-less A
        /// matches A with type B, but A with type B does not match A with type C.
        /// </summary>
        public bool IsCategoryMatching(ItemHeroConfig.ItemHeroCategoryParameters category)
        {
            if (this.CategoryName == category.CategoryName)
            {
                if (this.TypeName == null || category.TypeName == null || this.TypeName == category.TypeName)
                {
                    return true;
                }
            }

            return false;
        }
    }
    #endregion

    public ItemHeroConfig()
    {
        // Every instance is tagged as a hero item before any XML values are applied.
        this.Type = ItemType.ItemHero;
    }

    /// <summary>
    /// Rarity names are compared against this shared value so that the Common rarity maps to null.
    /// </summary>
    public static StaticString CommonRarityName = "Common";

    #region Properties
    [XmlArrayAttribute("Rarities"), XmlArrayItem(ElementName = "Rarity", Type = typeof(RarityConfig))]
    public RarityConfig[] RarityParameters { get; set; }

    [XmlElement("Category", Type = typeof(ItemHeroConfig.ItemHeroCategoryParameters))]
    public ItemHeroConfig.ItemHeroCategoryParameters CategoryParameters { get; set; }

    [XmlIgnore()]
    public StaticString AttackTypeConfigName { get; private set; }

    [XmlAttribute("AttackType")]
    public string XmlSerializableAttackType
    {
        get { return AttackTypeConfigName; }
        set { AttackTypeConfigName = value; }
    }

    #endregion

    #region Methods
    /// <summary>
    /// Both outputs are nulled first. They stay null when CategoryParameters or its name is
    /// missing, or the lookup finds nothing. The type is looked up only after a category is found.
    /// </summary>
    public void GetEquipmentCategoryAndType(out ItemHeroCategoryConfig category, out ItemHeroCategoryConfig.ItemHeroType type)
    {
        category = null;
        type = null;

        IDatabase<ItemHeroCategoryConfig> itemHeroCategoryConfigDatabase = Databases.GetDatabase<ItemHeroCategoryConfig>(throwExceptionIfNotFound: false);

        Diagnostics.Assert(itemHeroCategoryConfigDatabase != null);

        if (this.CategoryParameters != null && this.CategoryParameters.CategoryName != null)
        {
            category = itemHeroCategoryConfigDatabase.GetValue(this.CategoryParameters.CategoryName);
            if (category != null)
            {
                type = category.GetItemHeroTypeByName(this.CategoryParameters.TypeName);
            }
        }
    }

    public RarityConfig PickRandomRarityParameters(int roomOpeningNumber = 0, int roomSurface = 0, int dungeonLevel = 0)
    {
        // Room opening count, room surface and dungeon level are passed through to
        // ProbabilityConfig, which performs the draw.
        RarityConfig config = ProbabilityConfig.PickRandomElement<RarityConfig>(this.RarityParameters, roomOpeningNumber, roomSurface, dungeonLevel);
        if (config.Name == CommonRarityName)
        {
            config = null;
        }

        return config;
    }

    public RarityConfig PickRandomRarityParametersByLevelRange(int roomOpeningNumber = 0, int roomSurface = 0, int dungeonLevelFrom = 0, int dungeonLevelTo = 0)
    {
        RarityConfig config = ProbabilityConfig.PickRandomElementByLevelRange<RarityConfig>(this.RarityParameters, roomOpeningNumber, roomSurface, dungeonLevelFrom, dungeonLevelTo);
        if(config.Name == CommonRarityName)
        {
            config = null;
        }

        return config;
    }

    /// <summary>
    /// Searches the configured rarities in order and returns the first one whose name matches. A
    /// null or Common name returns null without searching, and so does a name with no match.
    /// </summary>
    public RarityConfig GetRandomRarityParametersByName(StaticString rarityName)
    {
        if(rarityName == null || rarityName == CommonRarityName)
        {
            return null;
        }

        for (int index = 0; index < this.RarityParameters.Length; index++)
        {
            if (this.RarityParameters[index].Name == rarityName)
            {
                return this.RarityParameters[index];
            }
        }

        return null;
    }
    #endregion
}
