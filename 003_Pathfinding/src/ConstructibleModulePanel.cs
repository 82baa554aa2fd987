/*
 * Shows one module in a construction list: its industry cost, icon, description and a "new" badge,
 * and reports clicks through OnSelected. The owner sets ModuleInfos, then calls RefreshContent,
 * which resets the toggle, fills the image and description from the GUI panel helper, and calls
 * RefreshCost. While shown, the panel listens for the dungeon's FIDS change event, so the cost
 * colour follows the stock. OnDestroy removes that subscription.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Cyrotor;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Framework;

public class ConstructibleModulePanel : GuiPanel
{
    /// <summary>
    /// Must be set before RefreshContent or RefreshCost, since both read it without a null check.
    /// </summary>
    public ConstructibleModuleInfos ModuleInfos { get; set; }

    public delegate void OnSelectedHandler(ConstructibleModulePanel panel);
    /// <summary>
    /// Invoked by OnClick with this panel, but only when a listener is attached.
    /// </summary>
    public OnSelectedHandler OnSelected;

    [SerializeField]
    private AgeControlToggle toggle;
    [SerializeField]
    private AgePrimitiveImage icon;
    [SerializeField]
    private AgePrimitiveLabel cost;
    [SerializeField]
    private AgePrimitiveLabel description;
    [SerializeField]
    private AgeTransform newIcon;

    /// <summary>
    /// Shows the cost in red when the dungeon's IndustryStock is below it and in white otherwise,
    /// so equal stock counts as affordable. For example, a cost of 30 with a stock of 30 is white,
    /// and with a stock of 29 it is red.
    /// </summary>
    public void RefreshCost()
    {
        float industryCost = this.ModuleInfos.IndustryCost;
        this.cost.Text = industryCost.ToString();

        if (SingletonManager.Get<Dungeon>().IndustryStock < industryCost)
        {
            this.cost.TintColor = Color.red;
        }
        else
        {
            this.cost.TintColor = Color.white;
        }
    }

    public void RefreshContent(IGuiPanelHelper helper, bool isNew)
    {
        this.toggle.State = false;
        // The toggle carries the module name as its switch data.
        this.toggle.OnSwitchData = this.ModuleInfos.ModuleName;

        this.RefreshCost();
        this.newIcon.Visible = isNew;

        // Cleared first, so a reused panel doesn't keep a previous module's icon when no small
        // icon is found.
        this.icon.Image = null;

        GuiElement guiElement;
        Texture2D moduleImg;
        if (helper.TryGetGuiElement(this.ModuleInfos.ModuleName, out guiElement)
            && helper.TryGetTextureFromIcon(guiElement, GuiPanel.IconSize.Small, out moduleImg))
        {
            this.icon.Image = moduleImg;
        }

        // Looked up on its own, so the description is still set when the element exists but has no
        // small texture. If no element matches, the label keeps its earlier text.
        if (helper.TryGetGuiElement(this.ModuleInfos.ModuleName, out guiElement))
        {
            this.description.Text = guiElement.Description;
        }
    }

    public void HideNewIcon()
    {
        this.newIcon.Visible = false;
    }

    /// <summary>
    /// Subscribes on every show, replacing any handler added by an earlier show.
    /// </summary>
    protected override System.Collections.IEnumerator OnShow(params object[] parameters)
    {
        // The parameters given to this show are not passed on; the base always receives an empty
        // array.
        yield return base.OnShow(new object[0]);

        IGameEventService gameEventManager = Services.GetService<IGameEventService>();
        // Delegate removal matches by target and method, so this new delegate instance removes the
        // one added by an earlier show.
        gameEventManager.OnDungeonFIDSChanged -= new DungeonFIDSChangedEventHandler(this.OnDungeonFIDSChanged);
        gameEventManager.OnDungeonFIDSChanged += new DungeonFIDSChangedEventHandler(this.OnDungeonFIDSChanged);
    }

    private void OnDestroy()
    {
        IGameEventService gameEventManager = Services.GetService<IGameEventService>();
        // Unsubscribes only when the service lookup returns an instance.
        if (gameEventManager != null)
        {
            gameEventManager.OnDungeonFIDSChanged -= new DungeonFIDSChangedEventHandler(this.OnDungeonFIDSChanged);
        }
    }

    private void OnDungeonFIDSChanged()
    {
        this.RefreshCost();
    }

    private void OnClick()
    {
        if (this.OnSelected != null)
        {
            this.OnSelected(this);
        }
    }
}
