/*
 * Main in-game screen. It shows the HUD panels, writes the dungeon's food, industry, science and
 * dust stock and production into labels, and plays a short feedback animation when a resource gets
 * a bonus. OnLoad loads the child panels before the base load. OnShow refreshes and shows them,
 * then subscribes to dungeon resource changes so the labels follow each change. It also manages
 * inventory panels: the static CurrentInventoryPanel marks the open one, and switching to another
 * panel hides it first.
 */
using System.Collections;
using Cyrotor;
using System.Linq;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Framework;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor.Unity.View;

[ScriptPath("Gui/Screen")]
public class MainGameScreen : SingletonGuiScreen
{
    [SerializeField]
    private DustBarPanel dustBarPanel;

    [SerializeField]
    private HeroGroupPanel heroGroupPanel;

    [SerializeField]
    private TurnPanel turnPanel;

    [SerializeField]
    private HeroListPanel heroListPanel;

    [SerializeField]
    private ConstructionPanel constructionPanel;

    [SerializeField]
    private ControllerManagePanel controllerManagePanel;

    [SerializeField]
    private NotificationPanel notificationPanel;

    [SerializeField]
    private EventPanel eventPanel;

    [SerializeField]
    private GameOverPanel gameOverPanel;

    [SerializeField]
    private DebugPanel debugPanel;

    [SerializeField]
    private AgePrimitiveLabel foodStockLabel;

    [SerializeField]
    private AgePrimitiveLabel foodProdLabel;

    [SerializeField]
    private AgePrimitiveLabel foodFeedbackLabel;

    [SerializeField]
    private AgeModifier foodGlowMod;

    [SerializeField]
    private AgePrimitiveLabel industryStockLabel;

    [SerializeField]
    private AgePrimitiveLabel industryProdLabel;

    [SerializeField]
    private AgePrimitiveLabel industryFeedbackLabel;

    [SerializeField]
    private AgeModifier industryGlowMod;

    [SerializeField]
    private AgePrimitiveLabel scienceStockLabel;

    [SerializeField]
    private AgePrimitiveLabel scienceProdLabel;

    [SerializeField]
    private AgePrimitiveLabel scienceFeedbackLabel;

    [SerializeField]
    private AgeModifier scienceGlowMod;

    [SerializeField]
    private AgePrimitiveLabel dustStockLabel;

    [SerializeField]
    private AgePrimitiveLabel dustProdLabel;

    [SerializeField]
    private AgePrimitiveLabel dustFeedbackLabel;

    [SerializeField]
    private AgeModifier dustGlowMod;

    [SerializeField]
    private GameObject fidsLootFeedbackPfb;

    [SerializeField]
    private AgeControlToggle inventoryToggle;

    [SerializeField]
    private InventoryPanel generalInventoryPanel;

    [SerializeField]
    private MerchantPanel merchantPanel;

    [SerializeField]
    private Transform moduleSlotHighlightsContainer;

    public Transform ModuleSlotHighlightsContainerTfm
    {
        get { return moduleSlotHighlightsContainer; }
    }

    /// <summary>
    /// Static, so all instances share it. It is read here to decide which inventory panel is open,
    /// but this class never assigns it.
    /// </summary>
    public static InventoryPanel CurrentInventoryPanel { get; set; }

    public InventoryPanel GeneralInventoryPanel
    {
        get { return generalInventoryPanel; }
    }

    public MerchantPanel MerchantPanel
    {
        get { return merchantPanel; }
    }

    public override void RefreshContent()
    {
        base.RefreshContent();
        // Dust stock is floored for display, so 12.7 shows as 12. The other stocks are printed
        // unchanged.
        Dungeon dungeon = SingletonManager.Get<Dungeon>();
        foodStockLabel.Text = dungeon.FoodStock.ToString();
        // The '+ ' prefix is added whatever the sign of the production value.
        foodProdLabel.Text = "+ " + dungeon.GetFoodProd().ToString();
        industryStockLabel.Text = dungeon.IndustryStock.ToString();
        industryProdLabel.Text = "+ " + dungeon.GetIndustryProd().ToString();
        scienceStockLabel.Text = dungeon.ScienceStock.ToString();
        scienceProdLabel.Text = "+ " + dungeon.GetScienceProd().ToString();
        dustStockLabel.Text = Mathf.Floor(dungeon.DustStock).ToString();
        dustProdLabel.Text = "+ " + dungeon.GetDustProd().ToString();
    }

    public void DisplayFoodFeedback(float bonusValue)
    {
        DisplayFIDSFeedback(bonusValue, foodFeedbackLabel, foodGlowMod);
    }

    public void DisplayIndustryFeedback(float bonusValue)
    {
        DisplayFIDSFeedback(bonusValue, industryFeedbackLabel, industryGlowMod);
    }

    public void DisplayDustFeedback(float bonusValue)
    {
        DisplayFIDSFeedback(bonusValue, dustFeedbackLabel, dustGlowMod);
    }

    public void DisplayScienceFeedback(float bonusValue)
    {
        DisplayFIDSFeedback(bonusValue, scienceFeedbackLabel, scienceGlowMod);
    }

    public void DisplayFIDSGameFeedback(float bonusValue, StaticString fidsType, Transform gameTfm)
    {
        // Creates a loot feedback instance at the origin, puts it under this screen, and passes it
        // the value, resource type and game transform. The prefab must carry a
        // FIDSLootFeedbackPanel.
        GameObject go = (GameObject)Object.Instantiate(fidsLootFeedbackPfb, Vector3.zero, Quaternion.identity);
        go.transform.parent = transform;
        go.GetComponent<FIDSLootFeedbackPanel>().Init(bonusValue, fidsType, gameTfm);
    }

    private void DisplayFIDSFeedback(float bonusValue, AgePrimitiveLabel label, AgeModifier glowMod)
    {
        // Only positive bonuses get the '+ ' prefix: 5 shows '+ 5', -2 shows '-2' and 0 shows '0'.
        label.Text = (bonusValue > 0 ? "+ " : string.Empty) + bonusValue.ToString();

        label.AgeTransform.StartAllModifiers();
        glowMod.StartAnimation();
    }

    #region EVENTS
    public void OnMenuButtonClick()
    {
        SingletonManager.Get<GameMenuPanel>().ToggleVisibility(false);
    }

    public void OnInventoryButtonClick()
    {
        // Passes the toggle's current state to the game control service instead of opening the
        // panel here.
        Services.GetService<IGameControlService>().SetGeneralInventoryPanel(inventoryToggle.State);
    }
    #endregion

    #region INVENTORY PANELS
    /// <summary>
    /// Hides the open inventory panel unless it is the given one. Does nothing when no panel is
    /// open.
    /// </summary>
    public void CloseConcurrentInventoryPanel(InventoryPanel panel)
    {
        if (CurrentInventoryPanel != null && panel != CurrentInventoryPanel)
        {
            CurrentInventoryPanel.Hide();
        }
    }

    /// <summary>
    /// Adds the selected hero's equipment slots as the last parameter, or null when no hero is
    /// selected, so the panel always gets one more parameter than the caller passed. If that panel
    /// is already current, it is rebound and refreshed in place; a different current panel is
    /// hidden before the new one is shown.
    /// </summary>
    public void DisplayInventoryPanel(InventoryPanel panel, params object[] parameters)
    {
        // Add selected hero equipment in the parameters
        EquipmentSlot[] equipment = null;
        if (Hero.SelectedHero != null)
        {
            equipment = Hero.SelectedHero.EquipmentSlots;
        }

        List<object> lparameters = parameters.ToList();
        lparameters.Add(equipment);
        parameters = lparameters.ToArray();

        if (CurrentInventoryPanel != null)
        {
            if (panel == CurrentInventoryPanel)
            {
                panel.Bind(parameters);
                panel.RefreshContent();
            }
            else
            {
                CurrentInventoryPanel.Hide();
                panel.Show(parameters);
            }
        }
        else
        {
            panel.Show(parameters);
        }
    }

    public void ToggleGeneralInventoryPanel(bool on)
    {
        // Acts only when no inventory panel is open or the general one is, so another open
        // inventory panel is left alone.
        if (CurrentInventoryPanel == null || CurrentInventoryPanel == GeneralInventoryPanel)
        {
            // The toggle is changed only when it differs. Its state, which now equals on, is then
            // passed to the service even if nothing changed.
            if (inventoryToggle.State != on)
            {
                inventoryToggle.State = on;
            }
            Services.GetService<IGameControlService>().SetGeneralInventoryPanel(inventoryToggle.State);
        }
    }
    #endregion

    /// <summary>
    /// Child panels load before the base screen load, and the inventory toggle starts off.
    /// </summary>
    protected override IEnumerator OnLoad()
    {
        dustBarPanel.Load();
        heroListPanel.Load();
        heroGroupPanel.Load();
        turnPanel.Load();
        constructionPanel.Load();
        notificationPanel.Load();
        eventPanel.Load();
        gameOverPanel.Load();
        generalInventoryPanel.Load();
        merchantPanel.Load();

        inventoryToggle.State = false;

        yield return base.OnLoad();
    }

    protected override IEnumerator OnShow(params object[] parameters)
    {
        // The base show runs first. Each panel is then refreshed and shown, except the turn panel,
        // which is shown before it is refreshed.
        yield return base.OnShow(parameters);

        dustBarPanel.RefreshContent();
        dustBarPanel.Show(parameters);

        heroListPanel.RefreshContent();

        turnPanel.Show(parameters);
        turnPanel.RefreshContent();

        heroListPanel.Show(parameters);

        heroGroupPanel.RefreshContent();
        heroGroupPanel.Show(parameters);

        constructionPanel.RefreshContent();
        constructionPanel.Show(parameters);

        notificationPanel.RefreshContent();
        notificationPanel.Show(parameters);

        eventPanel.RefreshContent();
        eventPanel.Show(parameters);

        // The game-over panel is hidden on each show.
        gameOverPanel.Hide();

        // The handler added by an earlier show is replaced, so each change refreshes once.
        IGameEventService gameEventManager = Services.GetService<IGameEventService>();
        // Removing a handler that was never added does nothing, so the first show is not affected.
        gameEventManager.OnDungeonFIDSChanged -= new DungeonFIDSChangedEventHandler(OnDungeonFIDSChanged);
        gameEventManager.OnDungeonFIDSChanged += new DungeonFIDSChangedEventHandler(OnDungeonFIDSChanged);

        // Fills the resource labels now, since the event only reports changes made after
        // subscribing.
        RefreshContent();
    }

    private void OnDungeonFIDSChanged()
    {
        RefreshContent();
    }
}
