/*
 * Simulation object for a hero item with its config and rarity. BuildInventoryItem looks the item
 * up by name, draws a rarity, then creates the item and calls Init. Init attaches the generic,
 * per-item and per-rarity descriptors and then adds the item to an inventory. Prices come from
 * simulation properties, rounded up.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;

using UnityEngine;



public class InventoryItem : SimulationObjectWrapper
{
    public static StaticString  SimulationType = new StaticString("ItemHero");
    /// <summary>
    /// Static counter that gives each new item a distinct simulation name, such as ItemHero0 and
    /// then ItemHero1.
    /// </summary>
    public static int           nextUniqueID = 0;

    public ItemHeroConfig       ItemConfig { get; set; }
    public RarityConfig         RarityCfg { get; set; }
    public Inventory            CurrentInventory { get; set; }

    /// <summary>
    /// The config must not be null. Rarity may be null, and Init then skips the rarity descriptor.
    /// </summary>
    public InventoryItem(ItemHeroConfig config, RarityConfig rarity)
        : base(SimulationType + ((nextUniqueID++).ToString()))
    {
        Diagnostics.Assert(config != null);
        ItemConfig = config;
        RarityCfg = rarity;
    }

    public static InventoryItem BuildInventoryItem(StaticString itemName, StaticString rarityName, Inventory targetInventory = null)
    {
        if (itemName == null)
        {
            return null;
        }

        if (targetInventory == null)
        {
            // With no target given, the dungeon's general inventory receives the item.
            targetInventory = SingletonManager.Get<Dungeon>().GeneralInventory;
        }

        IDatabase<ItemConfig> itemConfigDb = Cyrotor.Unity.Framework.Databases.GetDatabase<ItemConfig>();
        ItemConfig it = null;
        if (itemConfigDb.TryGetValue(itemName, out it))
        {
            ItemHeroConfig itemHeroConfig = null;
            if (it is ItemHeroConfig)
                itemHeroConfig = it as ItemHeroConfig;
            // A name that exists but is not a hero config returns null without logging; only an
            // unknown name logs an error.
            if (itemHeroConfig != null)
            {
                RarityConfig rarityConfig = itemHeroConfig.GetRandomRarityParametersByName(rarityName);
                InventoryItem item = new InventoryItem(itemHeroConfig, rarityConfig);
                item.Init(targetInventory);
                return item;
            }
        }
        else
        {
            Diagnostics.LogError("[InventoryItem] BuildInventoryItem: the item (" + itemName + ") is not defined in the database");
        }

        return null;
    }
    
    /// <summary>
    /// Init must run once after construction, because it adds descriptors and lists the item in the
    /// inventory.
    /// </summary>
    public void Init(Inventory inventory)
    {
        Diagnostics.Assert(inventory != null);
        IDatabase<SimulationDescriptor> simulationDescriptorDb = Cyrotor.Unity.Framework.Databases.GetDatabase<SimulationDescriptor>();
        Diagnostics.Assert(simulationDescriptorDb != null);

        // For example, an item named Sword gives ItemHero_Sword, and with a rarity named Rare also
        // ItemHero_Sword_Rare.
        string itemDescriptorStr = SimulationType + "_" + ItemConfig.Name;

        base.SimulationObject.AddDescriptor(simulationDescriptorDb.GetValue(SimulationType));
        base.SimulationObject.AddDescriptor(simulationDescriptorDb.GetValue(itemDescriptorStr));
        if (RarityCfg != null)
        {
            base.SimulationObject.AddDescriptor(simulationDescriptorDb.GetValue(itemDescriptorStr + "_" + RarityCfg.GetItemHeroRarityConfig().Name));
        }
        base.SimulationObject.Refresh();

        inventory.AddItem(this);
    }

    public float GetCost()
    {
        // Rounded up to a whole number but returned as a float, so 12.2 becomes 13.
        return Mathf.CeilToInt(GetPropertyValue(SimulationProperties.Cost));
    }

    public float GetSellingCost()
    {
        return Mathf.CeilToInt(GetPropertyValue(SimulationProperties.SellingCost));
    }

    public bool CanBeBought(float currentDust)
    {
        // The comparison is strict: dust exactly equal to the cost is not enough.
        return currentDust > this.GetCost();
    }
}
