/*
 * One row of the hero list. Bind subscribes to the hero's simulation refresh, level-up and crystal
 * events and to its Health hit and health events. Unbind removes all of them, so every Bind needs
 * an Unbind before rebinding. Most of these events re-run RefreshContent, which draws the health
 * bar, level, status icons, portrait, name and heal cost against the dungeon's food stock. Each
 * hit shows a feedback element for hitFeedbackDuration, restarting the timer. Clicks select the
 * hero, toggle the stats panel or heal.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Simulation;

public class HeroPanel : GuiPanel
{
    [SerializeField]
    private AgePrimitiveLabel nameLabel;

    [SerializeField]
    private AgeTransform healthTfm;

    [SerializeField]
    private AgeTransform feedbackTfm;

    [SerializeField]
    private float hitFeedbackDuration;

    [SerializeField]
    private AgeTransform heroIcon;

    [SerializeField]
    private AgePrimitiveImage icon;

    [SerializeField]
    private AgePrimitiveLabel levelLabel;

    [SerializeField]
    private AgeTransform crystalIcon;

    [SerializeField]
    private AgeTransform repairIcon;

    [SerializeField]
    private AgeTransform operateIcon;

    [SerializeField]
    private AgeControlToggle toggle;

    [SerializeField]
    private AgeControlToggle togglePanel;

    [SerializeField]
    private AgeTransform healButton;

    [SerializeField]
    private AgePrimitiveLabel healCostLabel;

    /// <summary>
    /// Affordability from the previous refresh. Comparing against it makes the level label's
    /// modifiers start only when level-up becomes affordable and reset only when it stops being
    /// affordable.
    /// </summary>
    private bool isLevelUpAffordable;

    /// <summary>Gets the hero currently represented by this <see cref="HeroPanel"/>.</summary>
    public Hero Hero { get; private set; }

    /// <summary>
    /// The bound hero's Health component, kept separately so Unbind can detach its handlers after
    /// clearing Hero.
    /// </summary>
    private Health heroHealth;

    public void Unbind()
    {
        if (this.Hero != null)
        {
            this.Hero.GetSimWrapper().Refreshed -= OnHeroRefreshed;
            this.Hero.OnLevelUp -= OnHeroLevelUp;
            this.Hero.OnHasCrystalChanged -= Hero_OnHasCrystalChanged;
            this.Hero = null;
        }

        if (heroHealth != null)
        {
            heroHealth.OnHit -= OnHeroHit;
            heroHealth.OnHealthChanged -= OnHeroHealthChange;
            heroHealth = null;
        }
    }

    public void Bind(Hero hero)
    {
        this.Hero = hero;

        // The hero must have a Health component; RefreshContent dereferences heroHealth without a
        // check.
        heroHealth = hero.GetComponent<Health>();

        this.Hero.GetSimWrapper().Refreshed += OnHeroRefreshed;
        heroHealth.OnHit += OnHeroHit;
        heroHealth.OnHealthChanged += OnHeroHealthChange;
        this.Hero.OnLevelUp += OnHeroLevelUp;
        this.Hero.OnHasCrystalChanged += Hero_OnHasCrystalChanged;
        

    }

    /// <summary>
    /// Event handlers call this without a helper, so the portrait and name change only when a
    /// helper is passed, as the hero list does.
    /// </summary>
    public void RefreshContent(IGuiPanelHelper helper = null)
    {
        base.RefreshContent();

        Dungeon dungeon = SingletonManager.Get<Dungeon>();

        // The health ratio becomes a percentage, so a ratio of 0.25 sets PercentRight to 25.
        healthTfm.PercentRight = 100 * heroHealth.GetHealthRatio();

        levelLabel.Text = AgeLocalizer.Instance.LocalizeString("%HeroLevelLabel").Replace("$HeroLevel", this.Hero.Level.ToString());
        bool wasLevelUpAffordable = isLevelUpAffordable;
        // With 40 food and a level-up cost of 50 this is false. Once food reaches 50 it turns true
        // and the label modifiers start once, not on every later refresh.
        isLevelUpAffordable = dungeon.FoodStock >= this.Hero.GetLevelUpFoodCost();
        if (!wasLevelUpAffordable && isLevelUpAffordable)
        {
            levelLabel.AgeTransform.StartAllModifiers(true, false); 
        }
        else if (wasLevelUpAffordable && !isLevelUpAffordable)
        {
            levelLabel.AgeTransform.ResetAllModifiers(true, false);
        }
        crystalIcon.Visible = this.Hero.HasCrystal;

        repairIcon.Visible = this.Hero.IsRepairing;

        operateIcon.Visible = this.Hero.IsOperating;

        if (helper != null)
        {
            // Cleared first so a failed texture lookup leaves no portrait from an earlier hero.
            this.icon.Image = null;
            GuiElement guiElement;
            if (helper.TryGetGuiElement(this.Hero.Config.Name, out guiElement))
            {
                Texture2D texture;
                if (helper.TryGetTextureFromIcon(guiElement, GuiPanel.IconSize.Small, out texture))
                {
                    this.icon.Image = texture;
                }
                this.nameLabel.Text = this.Hero.LocalizedName;
            }
        }
        // Shown only below full health. The cost turns red when the food stock is below it and
        // green otherwise.
        healButton.Visible = !heroHealth.IsFullLive();
        if (healButton.Visible)
        {
            float healCost = this.Hero.GetHealFoodCost();
            this.healCostLabel.Text = healCost.ToString();
            if (dungeon.FoodStock < healCost)
            {
                healCostLabel.TintColor = Color.red;
            }
            else
            {
                healCostLabel.TintColor = Color.green;
            }
        }

    }

    public void Reset()
    {
        togglePanel.State = false;
    }

    /// <summary>
    /// Sets the selection toggle and always closes the stats-panel toggle.
    /// </summary>
    public void SetState(bool state)
    {
        toggle.State = state;
        togglePanel.State = false;
    }

    protected override void Awake()
    {
        base.Awake();
        toggle = GetComponent<AgeControlToggle>();
        togglePanel = togglePanel.GetComponent<AgeControlToggle>();
    }

    private void OnHeroRefreshed(object sender)
    {
        this.RefreshContent();
    }

    private void OnHeroHealthChange()
    {
        this.RefreshContent();
    }

    private void OnHeroHit(AttackInfo hit)
    {
        // Cancelling the pending end call means each new hit shows the feedback for a full
        // hitFeedbackDuration from that hit.
        CancelInvoke("HitFeedbackEnd");
        feedbackTfm.Visible = true;
        Invoke("HitFeedbackEnd", hitFeedbackDuration);
    }

    private void HitFeedbackEnd()
    {
        feedbackTfm.Visible = false;
    }

    private void OnClick()
    {
        Hero.Select(true);
        this.toggle.State = true;
    }

    private void OnHeroesButtonClick()
    {
        // Opens or closes the stats panel according to this row's panel toggle.
        Services.GetService<IGameControlService>().SetHeroStatsPanel(togglePanel.State, true);

    }

    private void OnHeroLevelUp()
    {
        this.RefreshContent();
    }

    /// <summary>
    /// Updates only the crystal icon instead of running a full refresh.
    /// </summary>
    private void Hero_OnHasCrystalChanged(bool hasCrystal)
    {
        crystalIcon.Visible = hasCrystal;
    }

    private void OnHealButtonClick()
    {
        Hero.Heal();
    }
}
