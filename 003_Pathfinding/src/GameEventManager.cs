/*
 * Event hub that lets game systems publish and subscribe to game events without referencing each
 * other. It has no dependencies, so BindServices only registers it as IGameEventService. Each
 * Trigger method raises its matching event with the given arguments, and only when at least one
 * handler is attached. Triggering with no subscribers is therefore a no-op rather than a null
 * dereference. Handlers run synchronously on the caller's thread, in subscription order. An
 * exception thrown by a handler propagates to the Trigger caller and skips the handlers after it.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.View;
using System.Collections;

public class GameEventManager : Manager, IGameEventService, IService
{
    public event InGameClickDownEventHandler OnInGameClickDown;

    public event DungeonFIDSChangedEventHandler OnDungeonFIDSChanged;

    public event DungeonTurnChangedEventHandler OnDungeonTurnChanged;

    public event GameModeChangedEventHandler OnGameModeChanged;

    public event HeroSelectionEventHandler OnHeroSelectionChanged;

    public event RoomSelectionEventHandler OnRoomSelectionChanged;

    public event ModuleBuiltEventHandler OnModuleBuilt;

    public event DisplayedHeroStatsRefreshedEventHandler OnDisplayedHeroStatsRefreshed;

    public event ItemListSelectedEventHandler OnItemListSelected;

    public event GameStoppedEventHandler OnGameStopped;

    public event HeroListChangedEventHandler OnHeroListChanged;

    public event MajorModuleCategorySelectedEventHandler OnMajorModuleCategorySelected;

    public event MajorModuleCategoryUnselectedEventHandler OnMajorModuleCategoryUnselected;

    public event MinorModuleCategorySelectedEventHandler OnMinorModuleCategorySelected;

    public event MinorModuleCategoryUnselectedEventHandler OnMinorModuleCategoryUnselected;

    public override IEnumerator BindServices()
    {
        yield return (base.BindServices());
        base.SetLastError(0, "Waiting for service dependencies...");
        // Registered right after base binding; GameControlManager waits on this service before it
        // finishes binding.
        Services.AddService<IGameEventService>(this);
    }

    /// <summary>
    /// Forwards which mouse button went down; this method does no hit testing or filtering.
    /// </summary>
    public void TriggerInGameClickDownEvent(MouseButton mouseButton)
    {
        if (this.OnInGameClickDown != null)
        {
            this.OnInGameClickDown(mouseButton);
        }
    }

    public void TriggerDungeonFIDSChangedEvent()
    {
        if (this.OnDungeonFIDSChanged != null)
        {
            this.OnDungeonFIDSChanged();
        }
    }

    public void TriggerDungeonTurnChangedEvent()
    {
        if (this.OnDungeonTurnChanged != null)
        {
            this.OnDungeonTurnChanged();
        }
    }

    public void TriggerGameModeChangedEvent()
    {
        if (this.OnGameModeChanged != null)
        {
            this.OnGameModeChanged();
        }
    }

    /// <summary>
    /// The hero is passed through unchanged; a null hero is forwarded to handlers as is.
    /// </summary>
    public void TriggerHeroSelectionEvent(Hero selectedHero)
    {
        if (this.OnHeroSelectionChanged != null)
        {
            this.OnHeroSelectionChanged(selectedHero);
        }
    }

    /// <summary>
    /// The room is passed through unchanged; handlers decide what a null room means.
    /// </summary>
    public void TriggerRoomSelectionEvent(Room selectedRoom)
    {
        if ((this.OnRoomSelectionChanged != null))
        {
            this.OnRoomSelectionChanged(selectedRoom);
        }
    }

    public void TriggerModuleBuiltEvent(StaticString moduleTypeName)
    {
        if (this.OnModuleBuilt != null )
        {
            this.OnModuleBuilt(moduleTypeName);
        }
    }

    public void TriggerDisplayedHeroStatsRefreshedEvent(Hero displayedHero)
    {
        if (this.OnDisplayedHeroStatsRefreshed != null)
        {
            this.OnDisplayedHeroStatsRefreshed(displayedHero);
        }
    }

    /// <summary>
    /// Handlers receive both the list panel that sent the event and the selected item panel.
    /// </summary>
    public void TriggerItemListSelectedEvent(InventoryListPanel sender, InventoryItemPanel itemPanel)
    {
        if (this.OnItemListSelected != null)
        {
            this.OnItemListSelected(sender, itemPanel);
        }
    }

    /// <summary>
    /// Called from GameControlManager.StopGame before the runtime leaves the game state.
    /// </summary>
    public void TriggerGameStoppedEvent()
    {
        if (this.OnGameStopped != null)
        {
            this.OnGameStopped();
        }
    }

    public void TriggerHeroListChangedEvent()
    {
        if (this.OnHeroListChanged != null)
        {
            this.OnHeroListChanged();
        }
    }

    /// <summary>
    /// Major and minor module categories each have a separate selected and unselected event;
    /// nothing here keeps the pairs in step.
    /// </summary>
    public void TriggerMajorModuleCategorySelectedEvent()
    {
        if (this.OnMajorModuleCategorySelected != null)
        {
            this.OnMajorModuleCategorySelected();
        }
    }

    public void TriggerMajorModuleCategoryUnselectedEvent()
    {
        if (this.OnMajorModuleCategoryUnselected != null)
        {
            this.OnMajorModuleCategoryUnselected();
        }
    }

    public void TriggerMinorModuleCategorySelectedEvent()
    {
        if (this.OnMinorModuleCategorySelected != null)
        {
            this.OnMinorModuleCategorySelected();
        }
    }

    public void TriggerMinorModuleCategoryUnselectedEvent()
    {
        if (this.OnMinorModuleCategoryUnselected != null)
        {
            this.OnMinorModuleCategoryUnselected();
        }
    }
}
