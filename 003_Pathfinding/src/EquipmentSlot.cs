/*
 * Slot that holds at most one item. Equipping adds the item as a child of the simulation parent,
 * refreshes it and raises OnItemEquipped; unequipping reverses this. Optional inventories let an
 * item leave one inventory on equip and return to it on unequip. The panel click path works on the
 * item selected in the inventory list. An item from the general inventory is equipped directly. A
 * merchant's item is bought first, after a yes/no prompt when the purchase would eat into the dust
 * reserved for powered rooms.
 */
using UnityEngine;

using Cyrotor;
using Cyrotor.Unity.Simulation;



public class EquipmentSlot
{
    /// <summary>
    /// equip is true when the item was just equipped and false when it was just removed.
    /// </summary>
    public delegate void ItemEquippedHandler(EquipmentSlot sender, InventoryItem item, bool equip);

    public ItemEquippedHandler  OnItemEquipped;

    public EquipmentSlot(EquipmentSlotConfig categoryParameters, SimulationObjectWrapper simulationParent)
    {
        EquippedItem = null;
        CategoryParameters = categoryParameters;
        SimulationParent = simulationParent;
        // A simulation parent is required, because equip and unequip both add children to it and
        // refresh it.
        Diagnostics.Assert(!(SimulationParent == null));
    }

    public EquipmentSlotConfig CategoryParameters { get; set; }

    public SimulationObjectWrapper SimulationParent { get; private set; }

    public InventoryItem EquippedItem { get; private set; }

    /// <summary>
    /// Picks the first matching empty slot, or else the first matching occupied slot, or null. For
    /// example, with A occupied and matching and B empty and matching, B wins.
    /// </summary>
    public static EquipmentSlot GetBestEquipmentSlotForItem(EquipmentSlot[] slots, InventoryItem item)
    {
        EquipmentSlot result = null;
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].CanEquipItem(item))
            {
                if (slots[i].EquippedItem == null)
                {
                    result = slots[i];
                    break;
                }
                else if (result == null)
                {
                    result = slots[i];
                }
            }
        }
        return result;
    }

    public bool CanEquipItem(InventoryItem item)
    {
        // Only the category matters here, so an occupied slot still reports true.
        if (item.ItemConfig.CategoryParameters.IsCategoryMatching(CategoryParameters))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A null item does nothing. Equipping the item that is already equipped skips the events but
    /// still removes the item from the given inventory.
    /// </summary>
    public void EquipItem(InventoryItem item, Inventory inventory = null)
    {
        if (item == null)
        {
            return;
        }

        // avoid re-equiping the same item
        if (EquippedItem != item)
        {
            if (EquippedItem != null)
            {
                // The old item goes into the same inventory the new one leaves, so a swap trades
                // the two items.
                UnequipItem(inventory);
            }
            EquippedItem = item;
            SimulationParent.AddChild(item);
            SimulationParent.Refresh();

            if (OnItemEquipped != null)
            {
                OnItemEquipped(this, EquippedItem, true);
            }
        }

        if (inventory != null)
        {
            inventory.RemoveItem(item);
        }
    }

    /// <summary>
    /// Does nothing when the slot is empty. Otherwise the item leaves the simulation parent, the
    /// slot is cleared, the event fires with false, and then the item goes to the inventory if one
    /// was given.
    /// </summary>
    public void UnequipItem(Inventory inventory = null)
    {
        Cyrotor.Diagnostics.LogWarning("UnequipItem");

        if (EquippedItem != null)
        {
            SimulationParent.RemoveChild(EquippedItem);
            SimulationParent.Refresh();

            // cache and clear before calling OnItemEquipped to discourage reentrant callbacks
            InventoryItem equippedItem = EquippedItem;
            EquippedItem = null;

            if (OnItemEquipped != null)
            {
                OnItemEquipped(this, equippedItem, false);
            }

            if (inventory != null)
            {
                inventory.AddItem(equippedItem);
            }
        }
    }


    public void OnSlotPanelClick()
    {
        Dungeon dungeon = SingletonManager.Get<Dungeon>();
        // Where the selected item currently sits decides the path: the general inventory means
        // equip, and anything else is treated as a merchant's stock.
        if (InventoryListPanel.SelectedItem.CurrentItem.CurrentInventory == dungeon.GeneralInventory)
        {
            // in character inventory : equip
            EquipCurrentItem();
        }
        else
        {
            // in merchant inventory : must be bought before being equipped
            if (InventoryListPanel.SelectedItem.CurrentItem.CanBeBought(dungeon.DustStock))
            {
                // unpowered rooms
                if (InventoryListPanel.SelectedItem.CurrentItem.GetCost() > dungeon.DustStock - dungeon.GetRoomPowerDustCost() * dungeon.GetPoweredRoomCount())
                {
                    // Reached when the cost exceeds the dust left after paying for every powered
                    // room. For example, 100 dust with 3 rooms at 20 each leaves 40, so a 50-cost
                    // item asks first. The answer goes to OnConfirmBuyResult.
                    SingletonManager.Get<RequesterPanel>().SetContentAndShow("%MerchantConfirmBuyWillUnpower", OnConfirmBuyResult, RequesterPanel.ButtonsMode.YesNo, "%RequesterPanelTitle");
                }
                else
                {
                    BuyAndEquipCurrentItem();
                }
            }
        }
    }

    private void OnConfirmBuyResult(RequesterPanel.Result result)
    {
        // Any answer other than Yes leaves the item unbought.
        if (result == RequesterPanel.Result.Yes)
        {
            BuyAndEquipCurrentItem();
        }
    }

    private void EquipCurrentItem()
    {
        this.EquipItem(InventoryListPanel.SelectedItem.CurrentItem, InventoryListPanel.SelectedItem.CurrentItem.CurrentInventory);
        // Clears the list selection once the item has been equipped.
        InventoryListPanel.SelectedItem.CurrentInventoryListPanel.SelectItem(null);
    }

    private void BuyAndEquipCurrentItem()
    {
        // The selection is checked again because this can run later, from the requester callback.
        if (InventoryListPanel.SelectedItem != null && InventoryListPanel.SelectedItem.CurrentItem != null)
        {
            Dungeon dungeon = SingletonManager.Get<Dungeon>();
            // The item is bought into the general inventory, and EquipCurrentItem then uses the
            // item's CurrentInventory as the inventory to remove it from.
            dungeon.BuyItem(InventoryListPanel.SelectedItem.CurrentItem, dungeon.GeneralInventory);
            this.EquipCurrentItem();
        }
    }
}
