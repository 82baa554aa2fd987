/*
 * Lists the active recruited heroes as HeroPanel children and drives the shared stats and
 * equipment panels for the selected hero. RefreshContent reserves one child per hero and rebinds
 * each child. OnLoad subscribes to the game event service, so RefreshContent reruns on hero list
 * changes. Selection changes are matched to a child panel and passed to OnHeroSelect, which sets
 * each child's state and moves and rebinds the stats and equipment panels beside it. OnFocus shows
 * or hides the stats panel and runs the hero group's modifiers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Runtime;

public class HeroListPanel : SingletonGuiPanel
{
    [SerializeField]
    private Transform heroPanelPrefab;

    [SerializeField]
    private HeroStatsPanel heroStatsPanel;

    [SerializeField]
    private HeroEquipmentPanel heroEquipmentPanel;

    [SerializeField]
    private AgeTransform heroGroup;


    public bool Focused { get; private set; }

    public override void RefreshContent()
    {
        base.RefreshContent();
        // ReserveChildren ensures one child per hero before RefreshChildrenArray calls
        // RefreshHeroPanel for each hero with its child and index.
        AgeTransform.ReserveChildren(Hero.ActiveRecruitedHeroes.Count, this.heroPanelPrefab, "Item");
        AgeTransform.RefreshChildrenArray<Hero>(Hero.ActiveRecruitedHeroes.ToArray<Hero>(), new AgeTransform.RefreshTableItem<Hero>(this.RefreshHeroPanel), true, false);
    }

    public void OnFocus(bool focus)
    {
        this.Focused = focus;
        if (this.Focused)
        {
            this.heroStatsPanel.Show();
        }
        else
        {
            this.heroStatsPanel.Hide();
        }
        heroGroup.StartAllModifiers(focus, false);
    }

    /// <summary>
    /// Calls OnFocus only when the state actually changes, so asserting the current focus does not
    /// restart the modifiers.
    /// </summary>
    public void AssertFocus(bool focus)
    {
        if (this.Focused != focus)
        {
            OnFocus(focus);
        }
    }
    protected override IEnumerator OnLoad()
    {
        yield return base.OnLoad();
        IGameEventService gameEventManager = Cyrotor.Unity.Framework.Services.GetService<IGameEventService>();
        gameEventManager.OnInGameClickDown += new InGameClickDownEventHandler(OnInGameClickDown);
        gameEventManager.OnHeroSelectionChanged += new HeroSelectionEventHandler(OnHeroSelectionChanged);
        gameEventManager.OnHeroListChanged += new HeroListChangedEventHandler(OnHeroListChanged);
        heroStatsPanel.Load();

        yield break;
    }

    private void OnHeroCollectionChanged(object sender)
    {
        RefreshContent();
    }

    private void OnHeroListChanged()
    {
        RefreshContent();
    }

    private void OnHeroSelectionChanged(Hero selectedHero)
    {
        if (selectedHero == null)
        {
            OnHeroSelect(null);
            return;
        }

        // Every child must carry a HeroPanel. If no child shows the selected hero, the selection
        // is left as it was.
        for (int i = 0; i < AgeTransform.GetChildren().Count; i++)
        {
            HeroPanel heroPanel = AgeTransform.GetChildren()[i].GetComponent<HeroPanel>();
            if (heroPanel.Hero == selectedHero)
            {
                OnHeroSelect(heroPanel.gameObject);
                break;
            }
        }
    }

    /// <summary>
    /// Children are reused across refreshes, so Unbind drops the previous hero's handlers before
    /// Bind attaches the new hero.
    /// </summary>
    private void RefreshHeroPanel(AgeTransform tableItem, Hero hero, int index)
    {
        HeroPanel component = tableItem.GetComponent<HeroPanel>();
        component.Unbind();
        component.Bind(hero);
        component.RefreshContent(GuiService.GuiPanelHelper);
    }

    public void OnHeroSelect(GameObject heroPanelGO = null)
    {
        // A null panel means deselect: the stats panel is unbound and, if visible, closed through
        // the game control service.
        if (heroPanelGO == null)
        {
            heroStatsPanel.Unbind();
            if (heroStatsPanel.IsVisible)
            {
                Services.GetService<IGameControlService>().SetHeroStatsPanel(false);
            }
            return;
        }
        var heroPanel = heroPanelGO.GetComponent<HeroPanel>();
        for (int i = 0; i < AgeTransform.GetChildren().Count; ++i)
        {
            HeroPanel panel = AgeTransform.GetChildren()[i].GetComponent<HeroPanel>();
            panel.SetState(panel == heroPanel);
        }

        // The stats panel aligns with the selected row's global Y and the equipment panel sits
        // just below it. A row at y 200 with a stats panel 150 high puts the equipment panel at
        // 350.
        Rect rect = new Rect();
		heroPanel.GetComponent<AgeTransform>().ComputeGlobalPosition(out rect);
		heroStatsPanel.GetComponent<AgeTransform>().Y = rect.y;
		heroEquipmentPanel.GetComponent<AgeTransform>().Y = rect.y + heroStatsPanel.GetComponent<AgeTransform>().Height;
        heroEquipmentPanel.Bind(heroPanel.Hero);
        heroEquipmentPanel.RefreshContent();

        // Unbind comes first, so the stats panel drops the previous hero before binding this one.
        heroStatsPanel.Unbind();
        heroStatsPanel.Bind(heroPanel.Hero);
        heroStatsPanel.RefreshContent();

    }

    private void OnInGameClickDown(Cyrotor.Unity.View.MouseButton mouseButton)
    {
    }


}
