using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;

/// <summary>
/// Lists an Inventory as reusable rows and keeps one selection that is shared by all lists.
/// </summary>
public class InventoryListPanel : GuiPanel {
    // Sous-partie du panel qui fait office de conteneur (à laisser, notamment pour la marge par défaut)
    public AgeControlScrollView InventoryScrollView;
    // Layout permettant de lister le contenu de l'inventaire
    public AgeTransform InventoryTable;
    // Prefab permettant de représenter un item de l'inventaire
    public Transform InventoryItemPrefab;

    private IGameEventService gameEventManager;

    /// <summary>
    /// L'item actuellement sélectionné.
    /// </summary>
    public static InventoryItemPanel SelectedItem { get; private set; }

    /// <summary>
    /// Seuls les items pourront être utilisé sur les slots spécifiés.
    /// </summary>
    public EquipmentSlot[] RestrictedSlots { get; set; }

    /// <summary>
    /// L'inventaire actuellement lié.
    /// </summary>
    public Inventory CurrentInventory { get; private set; }

    /// <summary>
    /// Les items seront disabled s'ils ne peuvent pas être utilisés sur les slots spécifiés.
    /// </summary>
    public bool CheckEquipable { get; private set; }

    /// <summary>
    /// Les items seront disabled s'ils ne peuvent pas être achetés (Source Dungeon.DustStock)
    /// </summary>
    public bool CheckBuyable { get; private set; }

    public StaticString CostPropertyName { get; private set; }

    /// <summary>
    /// Assigne un inventaire à mettre en application dans le panel.
    /// </summary>
    public void Bind(Inventory inventory, EquipmentSlot[] restrictedSlots = null, StaticString costPropertyName = null, bool checkEquipable = true, bool checkBuyable = false) {
        CurrentInventory = inventory;
        if (CurrentInventory != null) {
            CurrentInventory.OnItemAdded += Inventory_OnItemAdded;
            CurrentInventory.OnItemRemoved += Inventory_OnItemRemoved;
        }

        RestrictedSlots = restrictedSlots;
        CheckEquipable = checkEquipable;
        CheckBuyable = checkBuyable;
        CostPropertyName = costPropertyName;
    }

    public void Unbind() {
        if (CurrentInventory != null) {
            CurrentInventory.OnItemAdded -= Inventory_OnItemAdded;
            CurrentInventory.OnItemRemoved -= Inventory_OnItemRemoved;
        }

        // Unbind leaves the inventory, the flags and the cost name in place; only the slots are
        // cleared.
        RestrictedSlots = null;
    }

    public void RefreshContent(IGuiPanelHelper helper = null) {
        base.RefreshContent();
        // Height is reset so that ArrangeChildren recomputes it from the current rows.
        InventoryTable.Height = 0f;

        // On crée autant d'items que nécessaires
        InventoryTable.ReserveChildren(CurrentInventory.AvailableItems.Count, InventoryItemPrefab, "InventoryItem");
        InventoryTable.RefreshChildrenIList(CurrentInventory.AvailableItems, RefreshInventoryItem);
        InventoryTable.ArrangeChildren();
    }

    /// <summary>
    /// Permet de réinitialiser la vue originelle sur le contenu de l'inventaire.
    /// </summary>
    public void Reset() {
        InventoryScrollView.ResetUp();
    }

    public void SelectItem(InventoryItemPanel item) {
        if (SelectedItem != null) {
            SelectedItem.SetToggleState(false);
            SelectedItem.ItemHighlight.Visible = false;
        }

        // Selecting the item that is already selected deselects it, so a click toggles.
        if (item == SelectedItem) item = null;
        SelectedItem = item;

        if (SelectedItem != null) {
            SelectedItem.ItemHighlight.Visible = true;
        }

        // Sends the event even when nothing is selected, so listeners clear their state.
        gameEventManager.TriggerItemListSelectedEvent(this, item);
    }

    protected override IEnumerator OnLoad() {
        gameEventManager = Cyrotor.Unity.Framework.Services.GetService<IGameEventService>();
        yield return base.OnLoad();
    }

    protected override IEnumerator OnShow(params object[] parameters) {
        InventoryScrollView.ResetUp();
        RefreshContent();
        yield return base.OnShow(parameters);
    }

    protected override IEnumerator OnHide(bool instant) {
        // Clearing the selection on hide keeps the static SelectedItem from pointing at a hidden
        // row.
        SelectItem(null);
        yield return base.OnHide(instant);
    }

    private void RefreshInventoryItem(AgeTransform tableItem, InventoryItem item, int dataIndex) {
        // Initialisation de l'item d'inventory
        InventoryItemPanel itemPanel = tableItem.GetComponent<InventoryItemPanel>();
        itemPanel.Bind(this, item);

        // Champs permettant de savoir si on doit placer un code de couleur sur l'item ou pas
        bool active = true;
        bool enabled = true;
        // With equip checking on, rows need restricted slots to be clickable; without slots they
        // look enabled but stay inactive.
        if (CheckEquipable) {
            active = false;
            enabled = false;
            if (RestrictedSlots != null) {
                for (int i = 0; i < RestrictedSlots.Length; i++) {
                    if (RestrictedSlots[i].CanEquipItem(item)) {
                        enabled = true;
                        break;
                    }
                }
                active = true;
            } else {
                enabled = true;
            }
        }

        bool isBuyable = true;
        if (CheckBuyable)
        {
            Dungeon dungeon = SingletonManager.Get<Dungeon>();
            if (dungeon != null) {
                // With no Dungeon present, every item counts as buyable.
                isBuyable = item.CanBeBought(dungeon.DustStock);
            }
        }

        itemPanel.RefreshContent(GuiService.GuiPanelHelper, active, enabled, CostPropertyName, isBuyable);
    }

    private void Inventory_OnItemAdded(InventoryItem item) {
        RefreshContent();
    }

    private void Inventory_OnItemRemoved(InventoryItem item) {
        RefreshContent();
    }
}
