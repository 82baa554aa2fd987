/*
 * Simulation object that lists items and adds itself as a child of the parent given at
 * construction. Adding or removing keeps the list, the simulation children and each item's
 * CurrentInventory in step, refreshes the object, and raises the matching callback unless the call
 * is silent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;

using UnityEngine;


public class Inventory : SimulationObjectWrapper
{
    #region Constants
    public static StaticString GeneralInventoryName = new StaticString("GeneralInventory");
    #endregion

    #region Delegates
    public delegate void ItemAddedHandler(InventoryItem item);
    public delegate void ItemRemovedHandler(InventoryItem item);
    #endregion

    #region Fields
    public ItemAddedHandler     OnItemAdded;
    public ItemRemovedHandler   OnItemRemoved;
    #endregion

    #region Getters/Setters
    public List<InventoryItem> AvailableItems { get; private set; }
    #endregion

    public Inventory(StaticString name, SimulationObjectWrapper parent)
        : base(name)
    {
        this.AvailableItems = new List<InventoryItem>();
        parent.AddChild(this);
    }
    
    public void AddItem(InventoryItem item, bool silent = false)
    {
        // Null and duplicate items are ignored, so adding an item twice raises no second event.
        if (item != null && !AvailableItems.Contains(item))
        {
            AvailableItems.Add(item);
            base.AddChild(item);
            base.Refresh();
            // This back-reference is what EquipmentSlot and the buy path read to know where an
            // item sits.
            item.CurrentInventory = this;

            if (!silent && OnItemAdded != null)
                OnItemAdded(item);
        }
    }
    
    public void RemoveItem(InventoryItem item, bool silent = false)
    {
        // Membership is not checked: an item that is not in the list is still removed as a child,
        // gets a null CurrentInventory and raises OnItemRemoved.
        if (item != null)
        {
            AvailableItems.Remove(item);
            base.RemoveChild(item);
            base.Refresh();
            item.CurrentInventory = null;

            if (!silent && OnItemRemoved != null)
                OnItemRemoved(item);
        }
    }
}
