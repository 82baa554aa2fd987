/*
 * Tooltip feature that fills in an inventory item's name, description and effect rows, then sizes
 * itself to fit. OnShow takes the item from the panel context and looks up the title and
 * description by the item config's name. It keeps the simulation properties that have modifier
 * providers, leaving out cost and selling cost, and binds each one to a table row through
 * RefreshItemEffect. That callback adds to the table height as it goes, so the tooltip height can
 * only be worked out after the refresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Simulation;

[ScriptPath("Gui/Panel/Inventory")]
public class GuiItemHeroTooltip : GuiPanelFeature
{
    public AgePrimitiveLabel ItemName;
    public AgePrimitiveLabel ItemDescription;
    public AgeTransform ItemEffectsTable;
    public Transform ItemEffectPrefab;

    public AgeTransform NameContainer;
    public AgeTransform DescriptionContainer;

    private InventoryItem itemContext;

    public override Cyrotor.StaticString InternalName
    {
        get
        {
            return "ItemHero";
        }
        protected set
        {
        }
    }

    protected override IEnumerator OnShow(params object[] parameters)
    {
        // The context must be an InventoryItem; otherwise the cast gives null.
        itemContext = this.context as InventoryItem;

        var helper = GuiService.GuiPanelHelper;
        Cyrotor.Unity.Gui.GuiElement itemElement = null;

        // Reset so the description area takes no space when the description turns out empty.
        DescriptionContainer.Height = 0;

        // When no GUI element matches the config name, both labels keep their earlier text.
        if (helper.TryGetGuiElement(itemContext.ItemConfig.Name, out itemElement))
        {
            ItemName.Text = AgeLocalizer.Instance.LocalizeString(itemElement.Title);
            ItemDescription.Text = AgeLocalizer.Instance.LocalizeString(itemElement.Description);
        }

        List<SimulationProperty> propertiesToDisplay = new List<SimulationProperty>();
        for(int i = 0; i<itemContext.SimulationObject.Properties.Count;i++)
        {
            if (itemContext.SimulationObject.Properties[i].Name == SimulationProperties.Cost)
                continue;

            if (itemContext.SimulationObject.Properties[i].Name == SimulationProperties.SellingCost)
                continue;

            if (itemContext.SimulationObject.Properties[i].ModifierProviders != null && itemContext.SimulationObject.Properties[i].ModifierProviders.Count > 0)
            {
                propertiesToDisplay.Add(itemContext.SimulationObject.Properties[i]);
            }
        }

        // Zeroed first because RefreshItemEffect adds each bound row's height plus spacing to it.
        ItemEffectsTable.Height = 0;
        ItemEffectsTable.ReserveChildren(propertiesToDisplay.Count, ItemEffectPrefab, "ItemEffect");
        ItemEffectsTable.RefreshChildrenIList(propertiesToDisplay, RefreshItemEffect, true, false);

        if (!string.IsNullOrEmpty(ItemDescription.Text))
        {
            ItemDescription.ComputeText();
            DescriptionContainer.Height = ItemDescription.AgeTransform.Height + ItemDescription.AgeTransform.PixelMarginTop + ItemDescription.AgeTransform.PixelMarginBottom;
            // One VerticalSpacing is subtracted for the spacing added after the last row. Example:
            // name 20, description 40, and two rows of 30 with spacing 5 give a table of 70 and a
            // tooltip of 20 + 40 + 70 - 5 = 125.
            AgeTransform.Height = NameContainer.Height + DescriptionContainer.Height + ItemEffectsTable.Height - ItemEffectsTable.VerticalSpacing;
            DescriptionContainer.Visible = true;
        }
        else
        {
            AgeTransform.Height = NameContainer.Height + ItemEffectsTable.Height;
            DescriptionContainer.Visible = false;
        }

        yield return base.OnShow(parameters);
    }

    private void RefreshItemEffect(AgeTransform tableItem, SimulationProperty property, int index)
    {
        var itemEffectPanel = tableItem.GetComponent<GuiItemHeroEffectPanel>();
        if (itemEffectPanel != null)
        {
            itemEffectPanel.Bind(property);
            itemEffectPanel.RefreshContent();

            // Rows without a GuiItemHeroEffectPanel add nothing to the table height.
            ItemEffectsTable.Height += tableItem.Height + ItemEffectsTable.VerticalSpacing;
        }
    }
}
