/*
 * Shows the bound hero's stats, story, icon, equipment slots and food costs for healing and
 * leveling up, and rebuilds every label in RefreshContent. Bind attaches to the hero's sim
 * refresh, health change and level-up events and to the dungeon's FIDS change, and each of these
 * handlers calls RefreshContent again. OnLoad must run before Bind or Show, since it fetches the
 * game control and event services they use. Hovering the level-up button sets a flag that makes
 * RefreshContent show the next level's gains beside each stat. Level-up and closing go through the
 * game control service rather than acting on the panel alone.
 */
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.View;
using UnityEngine;

public class HeroStatsPanel : SingletonGuiPanel {

    [SerializeField]
    private AgePrimitiveLabel titleLabel;
    [SerializeField]
    private AgePrimitiveLabel levelLabel;
    /// <summary>
    /// Each stat has a value label and a matching LevelUp label, which RefreshContent fills only
    /// while the level-up button is hovered.
    /// </summary>
    [SerializeField]
    private AgePrimitiveLabel levelLevelUpLabel;
    [SerializeField]
    private AgePrimitiveLabel healthLabel;
    [SerializeField]
    private AgePrimitiveLabel healthLevelUpLabel;
    [SerializeField]
    private AgePrimitiveLabel defenseLabel;
    [SerializeField]
    private AgePrimitiveLabel defenseLevelUpLabel;
    [SerializeField]
    private AgePrimitiveLabel moveSpeedLabel;
    [SerializeField]
    private AgePrimitiveLabel moveSpeedLevelUpLabel;
    [SerializeField]
    private AgePrimitiveLabel dpsLabel;
    [SerializeField]
    private AgePrimitiveLabel dpsLevelUpLabel;
    [SerializeField]
    private AgePrimitiveLabel attackPowerLabel;
    [SerializeField]
    private AgePrimitiveLabel attackPowerLevelUpLabel;
    [SerializeField]
    private AgePrimitiveLabel attackCooldownLabel;
    [SerializeField]
    private AgePrimitiveLabel attackCooldownLevelUpLabel;
    [SerializeField]
    private AgePrimitiveLabel attackRangeLabel;
    [SerializeField]
    private AgePrimitiveLabel attackRangeLevelUpLabel;
    [SerializeField]
    private AgePrimitiveLabel witLabel;
    [SerializeField]
    private AgePrimitiveLabel witLevelUpLabel;
    /// <summary>
    /// levelUpGroup and maxLevelGroup are shown alternately, depending on whether the hero still
    /// has a level-up cost above zero.
    /// </summary>
    [SerializeField]
    private AgeTransform levelUpGroup;
    [SerializeField]
    private AgePrimitiveLabel levelUpCostLabel;
    [SerializeField]
    private AgeTransform maxLevelGroup;
    [SerializeField]
    private AgePrimitiveImage heroIcon;
    [SerializeField]
    private AgePrimitiveLabel heroStory;
    /// <summary>
    /// Parent table whose children are created from equipmentSlotPrefab, one per hero equipment
    /// slot.
    /// </summary>
    [SerializeField]
    private AgeTransform equipmentTable;
    [SerializeField]
    private Transform equipmentSlotPrefab;
    [SerializeField]
    private AgePrimitiveLabel healCostLabel;

    // Access the hero model
    private Hero hero;
    /// <summary>
    /// Health component taken from the hero's GameObject in Bind, used for the health label and its
    /// change event.
    /// </summary>
    private Health heroHealth;
    /// <summary>
    /// Both services are fetched in OnLoad, so Bind, Show, Hide and the button handlers rely on
    /// OnLoad having completed.
    /// </summary>
    private IGameControlService gameControlManager;
    private IGameEventService gameEventManager;
    /// <summary>
    /// Set by the level-up button's enter and leave handlers; while true, RefreshContent shows the
    /// next-level preview labels.
    /// </summary>
    private bool isMouseOverLevelUpButton = false;

    #region GuiPanel overrides

    /// <summary>
    /// Does not detach a previously bound hero, so Unbind should be called before binding another
    /// one, or the old hero's events keep refreshing this panel.
    /// </summary>
    public void Bind(Hero hero) {
        this.hero = hero;
        heroHealth = hero.GetComponent<Health>();
        this.hero.GetSimWrapper().Refreshed += OnHeroRefreshed;
        heroHealth.OnHealthChanged += OnHeroHealthChange;
        this.hero.OnLevelUp += OnHeroLevelUp;
        gameEventManager.OnDungeonFIDSChanged += OnDungeonFIDSChanged;

        // When already visible, announces the new hero so that InventoryPanel switches its
        // restricted slots to this hero's equipment slots and refreshes.
        if (IsVisible)
            gameEventManager.TriggerDisplayedHeroStatsRefreshedEvent(hero);
    }

    public void Unbind() {
        // Guarded by the hero reference, so a second call does nothing; heroHealth keeps its old
        // value until the next Bind replaces it.
        if (hero != null) {
            hero.GetSimWrapper().Refreshed -= OnHeroRefreshed;
            heroHealth.OnHealthChanged -= OnHeroHealthChange;
            hero.OnLevelUp -= OnHeroLevelUp;
            gameEventManager.OnDungeonFIDSChanged -= OnDungeonFIDSChanged;
            hero = null;
        }
    }

    public override void Show(params object[] parameters) {
        // Item selection events are handled only while shown, so selecting an item in any
        // inventory list then rebuilds this panel.
        gameEventManager.OnItemListSelected += InventoryListPanel_OnItemSelected;
        base.Show(parameters);

        hero.AudioEmitter.PlayEvent("Master/GUI/OpenHeroMenu");
    }

    public override void Hide(bool instant = false) {
        // Removed before hiding, which keeps this subscription paired with the one added in Show.
        gameEventManager.OnItemListSelected -= InventoryListPanel_OnItemSelected;
        base.Hide(instant);

        hero.AudioEmitter.PlayEvent("Master/GUI/CloseHeroMenu");
    }

    public override void RefreshContent() {
        base.RefreshContent();

        // With no hero bound, only the base refresh runs and all labels keep their previous text.
        if (hero != null) {
            Dungeon dungeon = SingletonManager.Get<Dungeon>();
            // Maps a stat name to the amount the next level adds; every preview check below first
            // tests it for null and for the stat's key.
            Dictionary<StaticString, float> levelUpModifiers = hero.GetLevelUpModifiers();

            // The localized panel title is followed by a space and the hero's localized name.
            titleLabel.Text = AgeLocalizer.Instance.LocalizeString("%HeroPanelTitle");
            titleLabel.Text += " " + hero.LocalizedName;

            // Level
            levelLabel.Text = hero.Level.ToString();
            // While hovering, the level label is swapped for one showing the next level, e.g.
            // level 4 displays 5.
            if (isMouseOverLevelUpButton) {
                levelLevelUpLabel.Text = (hero.Level + 1).ToString();
                levelLabel.AgeTransform.Visible = false;
                levelLevelUpLabel.AgeTransform.Visible = true;
            } else {
                levelLevelUpLabel.Text = string.Empty;
                levelLabel.AgeTransform.Visible = true;
                levelLevelUpLabel.AgeTransform.Visible = false;
            }

            // Health
            healthLabel.Text = Mathf.Round(heroHealth.GetHealth()) + "/" + Mathf.Round(heroHealth.GetMaxHealth());
            // Current and max health above are rounded separately, e.g. 47.6 and 120 give
            // "48/120"; the preview shows only the max health gain, unrounded, e.g. "+15".
            if (isMouseOverLevelUpButton && levelUpModifiers != null && levelUpModifiers.ContainsKey(SimulationProperties.MaxHealth))
                healthLevelUpLabel.Text = "+" + levelUpModifiers[SimulationProperties.MaxHealth];
            else
                healthLevelUpLabel.Text = string.Empty;

            // Defense
            defenseLabel.Text = Mathf.Round(hero.GetSimPropertyValue(SimulationProperties.Defense)).ToString();
            // Same pattern as health: the current value is rounded, and the preview shows "+" with
            // the raw modifier only when the dictionary has that stat.
            if (isMouseOverLevelUpButton && levelUpModifiers != null && levelUpModifiers.ContainsKey(SimulationProperties.Defense))
                defenseLevelUpLabel.Text = "+" + levelUpModifiers[SimulationProperties.Defense];
            else
                defenseLevelUpLabel.Text = string.Empty;

            // Move Speed
            moveSpeedLabel.Text = Mathf.Round(hero.GetSimPropertyValue(SimulationProperties.MoveSpeed)).ToString();
            if (isMouseOverLevelUpButton && levelUpModifiers != null && levelUpModifiers.ContainsKey(SimulationProperties.MoveSpeed))
                moveSpeedLevelUpLabel.Text = "+" + levelUpModifiers[SimulationProperties.MoveSpeed];
            else
                moveSpeedLevelUpLabel.Text = string.Empty;

            // Attack Power
            attackPowerLabel.Text = Mathf.Round(hero.GetSimPropertyValue(SimulationProperties.AttackPower)).ToString();
            if (isMouseOverLevelUpButton && levelUpModifiers != null && levelUpModifiers.ContainsKey(SimulationProperties.AttackPower))
                attackPowerLevelUpLabel.Text = "+" + levelUpModifiers[SimulationProperties.AttackPower];
            else
                attackPowerLevelUpLabel.Text = string.Empty;

            // Attack Cooldown
            attackCooldownLabel.Text = Mathf.Round(hero.GetSimPropertyValue(SimulationProperties.AttackCooldown)).ToString();
            // The cooldown is rounded to a whole number for display, so 1.4 shows as 1.
            if (isMouseOverLevelUpButton && levelUpModifiers != null && levelUpModifiers.ContainsKey(SimulationProperties.AttackCooldown))
                attackCooldownLevelUpLabel.Text = "+" + levelUpModifiers[SimulationProperties.AttackCooldown];
            else
                attackCooldownLevelUpLabel.Text = string.Empty;

            // Damages Per Second
            var dps = Mathf.Round(hero.GetSimPropertyValue(SimulationProperties.AttackPower) / hero.GetSimPropertyValue(SimulationProperties.AttackCooldown));
            // DPS is attack power divided by attack cooldown, then rounded, e.g. 30 / 2 gives 15.
            dpsLabel.Text = dps.ToString();
            // The preview applies when either input has a modifier; a missing modifier counts as 0
            // in the next-level formula.
            if (isMouseOverLevelUpButton && levelUpModifiers != null && (levelUpModifiers.ContainsKey(SimulationProperties.AttackPower) || levelUpModifiers.ContainsKey(SimulationProperties.AttackCooldown))) {
                // The next-level DPS adds both modifiers before dividing, e.g. power +6 and no
                // cooldown change give (30 + 6) / 2 = 18.
                var upDPS = Mathf.Round((hero.GetSimPropertyValue(SimulationProperties.AttackPower) + (levelUpModifiers.ContainsKey(SimulationProperties.AttackPower) ? levelUpModifiers[SimulationProperties.AttackPower] : 0)) / (hero.GetSimPropertyValue(SimulationProperties.AttackCooldown) + (levelUpModifiers.ContainsKey(SimulationProperties.AttackCooldown) ? levelUpModifiers[SimulationProperties.AttackCooldown] : 0)));
                // The difference is shown only when the rounded values differ, e.g. 18 - 15 shows
                // "+3"; equal values clear the label.
                if (upDPS != dps)
                    dpsLevelUpLabel.Text = "+" + (upDPS - dps);
                else
                    dpsLevelUpLabel.Text = string.Empty;
            } else
                dpsLevelUpLabel.Text = string.Empty;

            // Attack Range
            attackRangeLabel.Text = hero.GetSimPropertyValue(SimulationProperties.AttackRange) < Databases.GetDatabase<GameConfig>().GetValues()[0].ShortLongAttackRangeThreshold ? "%AttackShortRange" : "%AttackLongRange";
            // Range is shown as a short or long category by comparing it with the threshold in the
            // first GameConfig entry; the preview appears only when the next level's range lands
            // in the other category.
            if (isMouseOverLevelUpButton && levelUpModifiers != null && levelUpModifiers.ContainsKey(SimulationProperties.AttackRange)) {
                // E.g. with threshold 5, range 4 and modifier +2, the new range is 6, so the
                // preview shows the long range key while the main label shows the short one.
                string newAttackRange = hero.GetSimPropertyValue(SimulationProperties.AttackRange) + levelUpModifiers[SimulationProperties.AttackRange] < Databases.GetDatabase<GameConfig>().GetValues()[0].ShortLongAttackRangeThreshold ? "%AttackShortRange" : "%AttackLongRange";
                if (newAttackRange != attackRangeLabel.Text)
                    attackRangeLevelUpLabel.Text = newAttackRange;
                else
                    attackRangeLevelUpLabel.Text = string.Empty;
            } else
                attackRangeLevelUpLabel.Text = string.Empty;

            // Wit
            witLabel.Text = Mathf.Round(hero.GetSimPropertyValue(SimulationProperties.Wit)).ToString();
            if (isMouseOverLevelUpButton && levelUpModifiers != null && levelUpModifiers.ContainsKey(SimulationProperties.Wit))
                witLevelUpLabel.Text = "+" + levelUpModifiers[SimulationProperties.Wit];
            else
                witLevelUpLabel.Text = string.Empty;

            // Level Up Button
            float levelUpFoodCost = hero.GetLevelUpFoodCost();
            // A cost of 0 or less hides the cost group and shows the max level group instead.
            if (levelUpFoodCost > 0f) {
                levelUpGroup.Visible = true;
                maxLevelGroup.Visible = false;
                levelUpCostLabel.Text = levelUpFoodCost.ToString();
                // An unaffordable cost turns red and resets the label's modifiers, and an
                // affordable one turns green and starts them, e.g. a stock of 40 against a cost of
                // 50 gives red.
                if (dungeon.FoodStock < levelUpFoodCost) {
                    levelUpCostLabel.TintColor = Color.red;
                    levelUpCostLabel.AgeTransform.ResetAllModifiers();
                } else {
                    levelUpCostLabel.TintColor = Color.green;
                    levelUpCostLabel.AgeTransform.StartAllModifiers();
                }
            } else {
                levelUpGroup.Visible = false;
                maxLevelGroup.Visible = true;
            }

            // Hero data
            IGuiPanelHelper helper = Services.GetService<IGuiService>().GuiPanelHelper;
            Diagnostics.Assert(helper != null, "Unable to access GuiPanelHelper");
            GuiElement element;
            // Story text and large icon come from the GUI element named after the hero's config;
            // if no element is found, both keep their previous values.
            if (helper.TryGetGuiElement(hero.Config.Name, out element)) {
                heroStory.Text = AgeLocalizer.Instance.LocalizeString(element.Description);
                Texture2D textureFrom;
                if (helper.TryGetTextureFromIcon(element, GuiPanel.IconSize.Large, out textureFrom))
                {
                    heroIcon.Image = textureFrom;
                }
            }

            // Heal Button
            float healFoodCost = hero.GetHealFoodCost();
            // The heal cost is always shown and only tinted, green when FoodStock covers it and
            // red otherwise.
            healCostLabel.Text = healFoodCost.ToString();
            if (dungeon.FoodStock < healFoodCost)
                healCostLabel.TintColor = Color.red;
            else
                healCostLabel.TintColor = Color.green;

            // Equipments
            RefreshEquipmentPanel();
        }
    }

    /// <summary>
    /// Listen for the InventoryListPanel to call this event, so that we can update
    /// the content of the panel when an item is selected in an InventoryListPanel.
    /// </summary>
    public void InventoryListPanel_OnItemSelected(InventoryListPanel sender, InventoryItemPanel itemPanel) {
        RefreshContent();
    }

    #endregion

    #region MonoBehaviour & Core overrides

    /// <summary>
    /// Content is rebuilt before the base show coroutine runs.
    /// </summary>
    protected override IEnumerator OnShow(params object[] parameters) {
        RefreshContent();
        yield return base.OnShow(parameters);
    }

    protected override IEnumerator OnLoad() {
        // The base load finishes before the services are fetched and the right-click handler is
        // attached.
        yield return base.OnLoad();

        gameControlManager = Services.GetService<IGameControlService>();
        gameEventManager = Services.GetService<IGameEventService>();
        gameEventManager.OnInGameClickDown += OnInGameClickDown;
    }

    #endregion

    #region Private methods

    private void RefreshEquipmentPanel() {
        // Creates as much equipment slots as needed by the hero
        equipmentTable.ReserveChildren(hero.EquipmentSlots.Length, equipmentSlotPrefab, "EquipmentSlot");
        // A list copy of the slot array is passed, and each table child is paired with the slot at
        // the same index and handed to RefreshEquipmentSlot.
        equipmentTable.RefreshChildrenIList(new List<EquipmentSlot>(hero.EquipmentSlots), RefreshEquipmentSlot);
    }

    private void RefreshEquipmentSlot(AgeTransform tableSlot, EquipmentSlot slot, int dataIndex) {
        // Initialize the equipment slot with the hero equipment slot data
        EquipmentSlotPanel slotPanel = tableSlot.GetComponent<EquipmentSlotPanel>();
        // Child panels are reused across refreshes, so the previous slot is unbound before the new
        // one is bound.
        slotPanel.Unbind();
        slotPanel.Bind(slot);
        slotPanel.RefreshContent(GuiService.GuiPanelHelper);
    }

    #endregion

    #region Events handler

    /// <summary>
    /// Each of these model event handlers triggers a full RefreshContent rather than a partial
    /// update.
    /// </summary>
    private void OnHeroRefreshed(object sender) {
        RefreshContent();
    }

    private void OnHeroHealthChange() {
        RefreshContent();
    }

    private void OnHeroLevelUp() {
        RefreshContent();
    }

    private void OnDungeonFIDSChanged() {
        RefreshContent();
    }

    #endregion

    #region UI Events handler

    private void OnLevelUpButtonClick() {
        // Levels up the hero selected in the game control service, not this.hero directly; if the
        // bound hero raises OnLevelUp, the panel then refreshes.
        gameControlManager.LevelUpSelectedHero();
    }

    private void OnLevelUpButtonEnter() {
        isMouseOverLevelUpButton = true;
        // Refreshing right away makes the preview appear on hover and disappear on leave.
        RefreshContent();
    }

    private void OnLevelUpButtonLeave() {
        isMouseOverLevelUpButton = false;
        RefreshContent();
    }

    private void OnCloseButtonClick() {
        ClosePanel();
    }

    private void OnDismissButtonClick() {
        // Opens a yes/no confirmation, and the answer comes back through OnDismissConfirmResult.
        SingletonManager.Get<RequesterPanel>().SetContentAndShow("%DismissHeroConfirm", OnDismissConfirmResult, RequesterPanel.ButtonsMode.YesNo, "%RequesterPanelTitle");
    }

    private void OnDismissConfirmResult(RequesterPanel.Result result) {
        if (result == RequesterPanel.Result.Yes) {
            // Closes only on Yes, before the dismissal, which unbinds the last hero.
            ClosePanel();
            hero.Dismiss();
        }
    }

    private void OnHealButtonClick() {
        // A resulting health change reaches the panel through OnHeroHealthChange.
        hero.Heal();
    }

    #endregion

    #region Private Utils

    private void ClosePanel() {
        // gameControlManager stays null until OnLoad runs, so closing before then does nothing.
        if (gameControlManager != null)
            gameControlManager.SetHeroStatsPanel(false);
    }

    private void OnInGameClickDown(MouseButton mouseButton) {
        // Right clicks in the game world close the panel, but only while it is visible.
        if (mouseButton == MouseButton.Right && IsVisible) ClosePanel();
    }

    #endregion
}
