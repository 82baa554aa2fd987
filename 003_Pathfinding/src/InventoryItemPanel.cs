/*
 * Displays one inventory item inside an InventoryListPanel and passes clicks back to that list.
 * Bind stores the owning list and the item and caches the tooltip component. Bind must come before
 * RefreshContent, which reads the item to fill the icon, name, category icon, rarity-tinted
 * background and optional cost. A click toggles selection through the list, and a double-click
 * equips the item into the best of the list's restricted slots or, failing that, runs the merchant
 * panel's item action.
 */
using Cyrotor;
using Cyrotor.Unity.Gui;
using UnityEngine;

public class InventoryItemPanel : GuiPanel {
    public AgePrimitiveImage ItemIcon;
    public AgePrimitiveLabel ItemName;
    public AgePrimitiveImage ItemCategoryIcon;
    public AgePrimitiveImage ItemBackground;
    public AgeControlButton ItemButton;
    public AgeTransform ItemHover;
    public AgeTransform ItemHighlight;
    public AgeTransform ItemCostPanel;
    public AgePrimitiveLabel ItemCostLabel;
    public AgePrimitiveImage ItemCostIcon;

    public Color DefaultBackgroundColor;
    public Color ItemCostLabelDefaultColor;
    public Color ItemCostLabelInvalidColor;

    private AgeTooltip tooltip;

    public InventoryListPanel CurrentInventoryListPanel { get; private set; }
    public InventoryItem CurrentItem { get; private set; }

    public void Bind(InventoryListPanel inventory, InventoryItem item) {
        CurrentInventoryListPanel = inventory;
        CurrentItem = item;
        tooltip = GetComponent<AgeTooltip>();
    }

    /// <summary>
    /// Left empty; the visible selection comes from ItemHighlight, which
    /// InventoryListPanel.SelectItem switches.
    /// </summary>
    public void SetToggleState(bool state) {
    }

    /// <summary>
    /// active enables the button, enabled dims the row to half alpha and hides the hover, and a
    /// non-null costPropertyName shows the cost, tinted by isBuyable.
    /// </summary>
    public void RefreshContent(IGuiPanelHelper helper = null, bool active = true, bool enabled = true, StaticString costPropertyName = null, bool isBuyable = true) {
        base.RefreshContent();
        GuiElement element = null;

        if (helper != null)
            helper.TryGetGuiElement(CurrentItem.ItemConfig.Name, out element);

        if (element != null) {
            Texture2D textureFrom;
            if (helper.TryGetTextureFromIcon(element, GuiPanel.IconSize.Small, out textureFrom))
            {
                ItemIcon.Image = textureFrom;
            }
            ItemName.Text = AgeLocalizer.Instance.LocalizeString(element.Title);

            if (enabled)
                base.AgeTransform.Alpha = 1f;
            else
                base.AgeTransform.Alpha = 0.5f;
            ItemHover.Visible = enabled;
        }

        // The category icon uses the item's type name when one is set and falls back to its
        // category name when the type name is null.
        if (CurrentItem.ItemConfig.CategoryParameters.TypeName != null) {
            helper.TryGetGuiElement(CurrentItem.ItemConfig.CategoryParameters.TypeName, out element);
        } else {
            helper.TryGetGuiElement(CurrentItem.ItemConfig.CategoryParameters.CategoryName, out element);
        }

        if (element != null) {
            Texture2D textureFrom;
            if (helper.TryGetTextureFromIcon(element, GuiPanel.IconSize.Tiny, out textureFrom))
            {
                ItemCategoryIcon.Image = textureFrom;
            }
        }

        if (CurrentItem.RarityCfg != null) {
            Color backgroundColor = CurrentItem.RarityCfg.GetItemHeroRarityConfig().ColorValue;
            // The rarity color takes the default background's alpha, so only its hue changes.
            backgroundColor.a = DefaultBackgroundColor.a;
            ItemBackground.TintColor = backgroundColor;
        } else {
            ItemBackground.TintColor = DefaultBackgroundColor;
        }

        ItemButton.enabled = active;

        if (tooltip != null) {
            tooltip.Content = (string)CurrentItem.ItemConfig.Name;
            tooltip.ClientData = CurrentItem;
        }

        if (costPropertyName != null) {
            ItemCostPanel.Visible = true;
            // The cost is rounded up, e.g. 12.2 becomes 13.
            float cost = Mathf.CeilToInt(CurrentItem.GetPropertyValue(costPropertyName));

            if (isBuyable)
                ItemCostLabel.TintColor = ItemCostLabelDefaultColor;
            else
                ItemCostLabel.TintColor = ItemCostLabelInvalidColor;

            ItemCostLabel.Text = cost.ToString();

        } else {
            ItemCostPanel.Visible = false;
        }
    }

    void OnItemButtonClick() {
        CurrentInventoryListPanel.SelectItem(this);
    }

    void OnItemButtonDoubleClick() {
        // Selects only when not already selected, because SelectItem on the selected item would
        // deselect it.
        if (InventoryListPanel.SelectedItem != this)
            CurrentInventoryListPanel.SelectItem(this);

        if (CurrentInventoryListPanel != null && CurrentInventoryListPanel.RestrictedSlots != null) {
            // If a restricted slot fits the item, that slot's click handler runs and the merchant
            // action is skipped.
            EquipmentSlot slot = EquipmentSlot.GetBestEquipmentSlotForItem(CurrentInventoryListPanel.RestrictedSlots, CurrentItem);
            if (slot != null) {
                slot.OnSlotPanelClick();
                return;
            }
        }

        if (MainGameScreen.CurrentInventoryPanel != null) {
            if (MainGameScreen.CurrentInventoryPanel is MerchantPanel)
                ((MerchantPanel)MainGameScreen.CurrentInventoryPanel).ApplyItemAction();
        }
    }
}
