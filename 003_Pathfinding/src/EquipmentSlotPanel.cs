/*
 * Displays one equipment slot and lets the player equip or unequip it. Bind attaches the panel to
 * a slot and subscribes to its equip event, which re-runs RefreshContent with the shared GUI panel
 * helper. Unbind detaches it. RefreshContent shows the category icon, the equipped item's icon,
 * name and rarity tint, and the tooltip; it fades the panel to half alpha unless an item is
 * equipped or the selected inventory item fits the slot. The unequip button or a double click
 * sends the item to the dungeon's general inventory. Bind must run before RefreshContent, which
 * reads CurrentEquipmentSlot without a null check.
 */
using UnityEngine;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Runtime;

public class EquipmentSlotPanel : GuiPanel
{
    public AgePrimitiveImage SlotIcon;

    public AgePrimitiveLabel SlotName;

    public AgePrimitiveImage SlotBackground;

    public AgePrimitiveImage SlotCategoryIcon;

    public AgeControlButton SlotButton;

    public AgeTransform SlotHover;

    public AgeControlButton SlotUnequipButton;

    public AgeTransform SlotHighlight;

    public Color DefaultBackgroundColor;

    /// <summary>
    /// Set by Bind and cleared by Unbind. RefreshContent and the click handlers dereference it, so
    /// they must only run while the panel is bound.
    /// </summary>
    public EquipmentSlot CurrentEquipmentSlot { get; private set; }
    private AgeTooltip tooltip;
    /// <summary>
    /// Call Unbind before binding another slot so the earlier slot's handler is removed. The
    /// tooltip is looked up here; a panel without an AgeTooltip simply skips tooltip updates.
    /// </summary>
    public void Bind(EquipmentSlot slot)
    {
        CurrentEquipmentSlot = slot;
        CurrentEquipmentSlot.OnItemEquipped += EquipmentSlot_OnItemEquipped;
        tooltip = GetComponent<AgeTooltip>();
    }

    public void Unbind()
    {
        if (CurrentEquipmentSlot != null)
            CurrentEquipmentSlot.OnItemEquipped -= EquipmentSlot_OnItemEquipped;
        CurrentEquipmentSlot = null;
    }
    /// <summary>
    /// Overload of the base RefreshContent with an optional helper. Without a helper, element stays
    /// null, so only the background tint and tooltip change; the icons, name, alpha, hover and
    /// highlight keep their old state.
    /// </summary>
    public void RefreshContent(IGuiPanelHelper helper = null)
    {
        base.RefreshContent();
        Color background = DefaultBackgroundColor;
        GuiElement element = null;
        if (helper != null)
        {
            bool hover = true;
            bool fadeIn = false;

            // A category with a type name is looked up by that name, otherwise by its category
            // name. The element is reused below: with no item equipped, the category's small icon
            // and title become the slot's icon and name.
            if (CurrentEquipmentSlot.CategoryParameters.TypeName != (StaticString)null)
            {
                helper.TryGetGuiElement(CurrentEquipmentSlot.CategoryParameters.TypeName, out element);
            }
            else
            {
                helper.TryGetGuiElement(CurrentEquipmentSlot.CategoryParameters.CategoryName, out element);
            }
            Texture2D texture;
            if (element != null && helper.TryGetTextureFromIcon(element, GuiPanel.IconSize.Tiny, out texture))
            {
                this.SlotCategoryIcon.Image = texture;
            }

            if (CurrentEquipmentSlot.EquippedItem != null)
            {
                
                // Replaces element with the equipped item's GUI element, so the small icon and
                // name below show the item rather than the category.
                helper.TryGetGuiElement(CurrentEquipmentSlot.EquippedItem.ItemConfig.Name, out element);
                // Only items with a rarity config change the background colour; others keep
                // DefaultBackgroundColor.
                if (CurrentEquipmentSlot.EquippedItem.RarityCfg != null)
                    background = CurrentEquipmentSlot.EquippedItem.RarityCfg.GetItemHeroRarityConfig().ColorValue;
                SlotUnequipButton.AgeTransform.Visible = true;
                hover = false;
                fadeIn = true;
            }
            else
            {
                SlotUnequipButton.AgeTransform.Visible = false;
                hover = false;
            }

            // A selected inventory item that this slot accepts overrides the choices above, even
            // for an empty slot: full alpha, hover shown and the highlight on.
            if (InventoryListPanel.SelectedItem != null && CurrentEquipmentSlot.CanEquipItem(InventoryListPanel.SelectedItem.CurrentItem))
            {
                hover = true;
                fadeIn = true;
                SlotHighlight.Visible = true;
            }
            else
            {
                SlotHighlight.Visible = false;
            }

            // An empty slot with no fitting selection gets alpha 0.5 and no hover. An equipped
            // slot gets alpha 1.0, but hover shows only when the selection fits.
            if (fadeIn)
            {
                this.AgeTransform.Alpha = 1.0f;
            }
            else
            {
                this.AgeTransform.Alpha = 0.5f;
            }
            this.SlotHover.Visible = hover;
        }        
        if (element != null)
        {
            Texture2D texture;
            if (helper.TryGetTextureFromIcon(element, GuiPanel.IconSize.Small, out texture))
            {
                this.SlotIcon.Image = texture;
            }
            this.SlotName.Text = AgeLocalizer.Instance.LocalizeString(element.Title);
        }
        // Only the colour channels come from the rarity; the alpha always stays that of the
        // default background.
        background.a = DefaultBackgroundColor.a;
        this.SlotBackground.TintColor = background;
        if (tooltip != null)
        {
            // An equipped slot gives the tooltip the item's name, the item itself and the ItemHero
            // class. An empty slot clears the content and class but leaves the earlier ClientData.
            if (CurrentEquipmentSlot.EquippedItem != null)
            {
                tooltip.Content = CurrentEquipmentSlot.EquippedItem.ItemConfig.Name;
                tooltip.ClientData = CurrentEquipmentSlot.EquippedItem;
                tooltip.Class = "ItemHero";
            }
            else
            {
                tooltip.Content = string.Empty;
                tooltip.Class = string.Empty;
            }
        }
    }

    /// <summary>
    /// Any equip or unequip on the bound slot triggers a full refresh with the global helper,
    /// whatever the item or flag.
    /// </summary>
    private void EquipmentSlot_OnItemEquipped(EquipmentSlot sender, InventoryItem item, bool equipped)
    {
        RefreshContent(GuiService.GuiPanelHelper);
    }

    private void UnequipCurrentItem()
    {
        Diagnostics.LogWarning("OnSlotButtonDoubleClick this.CurrentEquipmentSlot.EquippedItem={0}", CurrentEquipmentSlot.EquippedItem);
        if (CurrentEquipmentSlot.EquippedItem != null)
        {
            // Skipped for an empty slot; otherwise the item is returned to the dungeon's general
            // inventory.
            CurrentEquipmentSlot.UnequipItem(SingletonManager.Get<Dungeon>().GeneralInventory);
        }
    }

    private void OnUnequipButtonClick()
    {
        UnequipCurrentItem();
    }

    /// <summary>
    /// Does nothing without a selected inventory item, or when the slot rejects it; otherwise the
    /// slot's OnSlotPanelClick handles the click.
    /// </summary>
    private void OnSlotButtonClick()
    {
        if (InventoryListPanel.SelectedItem == null)
            return;
        if (CurrentEquipmentSlot.CanEquipItem(InventoryListPanel.SelectedItem.CurrentItem))
        {
            CurrentEquipmentSlot.OnSlotPanelClick();
        }
    }

    private void OnSlotButtonDoubleClick()
    {
        Diagnostics.LogWarning("OnSlotButtonDoubleClick");
        UnequipCurrentItem();
    }
}
