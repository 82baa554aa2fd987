/*
 * Implements a chest item that carries hero equipment as a list of ItemHeroElement entries. The
 * list is filled either from existing inventory items or, through the overridden Init, from one
 * configured item with a rarity rolled for the spawn room. Acquire turns each entry into an
 * inventory item in the dungeon's general inventory, and the notification methods report one
 * message per entry.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Unity.Framework;

public class ItemHero : ItemAnimated
{
	public static StaticString ItemHeroName_Chest = "Chest";

	public List<ItemHeroElement> ItemElements { get; set; }

	/// <summary>
	/// Calls ItemAnimated.Init directly, so the config lookup in the override below does not run;
	/// the chest gets one entry per inventory item, in order.
	/// </summary>
	public void Init(List<InventoryItem> items, Room spawnRoom)
	{
		base.Init(ItemHeroName_Chest, spawnRoom, ItemType.Chest);

		for (int i = 0; i < items.Count; ++i)
		{
			AddItemElement(new ItemHeroElement(items[i]));
		}
	}

	/// <summary>
	/// Visuals always use the Chest name, while itemName only selects the config. The rarity is
	/// picked from the room's depth, its floor surface rounded to an int and the dungeon level; a
	/// missing or wrong-type config is logged and adds no entry.
	/// </summary>
	public override void Init(StaticString itemName, Room spawnRoom, ItemType type)
	{
		base.Init(ItemHeroName_Chest, spawnRoom, type);

		IDatabase<ItemConfig> itemCfgDB = Databases.GetDatabase<ItemConfig>();

		Diagnostics.Assert(itemCfgDB != null);

		ItemConfig itemCfg = null;
		if (itemCfgDB.TryGetValue(itemName, out itemCfg))
		{
			if (itemCfg is ItemHeroConfig)
			{
				ItemHeroConfig itemHeroCfg = itemCfg as ItemHeroConfig;

				// Depth
				int totalDepth = spawnRoom.Depth;

				// Floor surface
				int floorSurface = UnityEngine.Mathf.RoundToInt(spawnRoom.FloorSurface);

				// Dungeon level
				int dungeonLevel = SingletonManager.Get<Dungeon>(true).Level;

				RarityConfig itemRairityCfg = itemHeroCfg.PickRandomRarityParameters(totalDepth, floorSurface, dungeonLevel);

				AddItemElement(new ItemHeroElement(itemHeroCfg, itemRairityCfg));
			}
			else
			{
				Diagnostics.LogError("[ItemItemHero] Init: bad type for item config (" + itemName + "). It must be declared as ItemHeroConfig");
			}
		}
		else
		{
			Diagnostics.LogError("[ItemItemHero] Init: item config (" + itemName + ") not found in the database");
		}
	}

	public override void Acquire()
	{
		base.Acquire();

		// Entries without a config are skipped; afterwards the list is emptied and set to null.
		for (int i = 0; i < ItemElements.Count; ++i)
		{
			if (ItemElements[i].ItemHeroCfg != null)
			{
				InventoryItem inventoryItem = new InventoryItem(ItemElements[i].ItemHeroCfg, ItemElements[i].RarityCfg);
				inventoryItem.Init(SingletonManager.Get<Dungeon>(true).GeneralInventory);
			}
		}

		ItemElements.Clear();
		ItemElements = null;
	}

	public override string GetSpawnNotificationDescription(ItemConfig itemConfig)
	{
		return AgeLocalizer.Instance.LocalizeString("%Event_ItemHero");
	}

	public override void SendGatheringNotifications()
	{
		for (int i = 0; i < ItemElements.Count; ++i)
		{
			Dungeon.EnqueueNotification(
				AgeLocalizer.Instance.LocalizeString("%Notification_NewItemHero").Replace("$ItemName", ItemElements[i].GetItemHeroName()),
				OnNotificationClick);
		}
	}

	/// <summary>
	/// For a chest the base switch matches no tab, so this mainly opens the general inventory
	/// panel.
	/// </summary>
	public override void OnNotificationClick()
	{
		base.OnNotificationClick();

		Services.GetService<IGameControlService>().SetGeneralInventoryPanel(true);
	}

	/// <summary>
	/// Creates the list on first use.
	/// </summary>
	private void AddItemElement(ItemHeroElement item)
	{
		if (ItemElements == null)
		{
			ItemElements = new List<ItemHeroElement>();
		}

		ItemElements.Add(item);
	}
}
