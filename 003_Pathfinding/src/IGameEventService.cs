/*
 * Central game event service. Each of the fifteen events has a Trigger method, declared in the
 * same order. Each Trigger takes the same arguments as its event's delegate, for example
 * MouseButton for the click event, Hero for the selection event and StaticString for the built
 * module. The events cover input clicks, dungeon turn and FIDS changes, game mode, hero and room
 * selection, module building, inventory selection, hero list changes, game stop, and selecting or
 * unselecting major and minor module categories.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.View;

public interface IGameEventService : IService
{
    event InGameClickDownEventHandler OnInGameClickDown;

    event DungeonFIDSChangedEventHandler OnDungeonFIDSChanged;

    event DungeonTurnChangedEventHandler OnDungeonTurnChanged;

    event GameModeChangedEventHandler OnGameModeChanged;

    event HeroSelectionEventHandler OnHeroSelectionChanged;

    event RoomSelectionEventHandler OnRoomSelectionChanged;

    event ModuleBuiltEventHandler OnModuleBuilt;

    event DisplayedHeroStatsRefreshedEventHandler OnDisplayedHeroStatsRefreshed;

    event ItemListSelectedEventHandler OnItemListSelected;

    event GameStoppedEventHandler OnGameStopped;

    event HeroListChangedEventHandler OnHeroListChanged;

    event MajorModuleCategorySelectedEventHandler OnMajorModuleCategorySelected;

    event MajorModuleCategoryUnselectedEventHandler OnMajorModuleCategoryUnselected;

    event MinorModuleCategorySelectedEventHandler OnMinorModuleCategorySelected;

    event MinorModuleCategoryUnselectedEventHandler OnMinorModuleCategoryUnselected;

    void TriggerInGameClickDownEvent(MouseButton mouseButton);

    void TriggerDungeonFIDSChangedEvent();

    void TriggerDungeonTurnChangedEvent();

    void TriggerGameModeChangedEvent();

    void TriggerHeroSelectionEvent(Hero selectedHero);

    void TriggerRoomSelectionEvent(Room selectedRoom);

    void TriggerModuleBuiltEvent(StaticString moduleTypeName);

    void TriggerDisplayedHeroStatsRefreshedEvent(Hero displayedHero);

    void TriggerItemListSelectedEvent(InventoryListPanel sender, InventoryItemPanel itemPanel);

    void TriggerGameStoppedEvent();

    void TriggerHeroListChangedEvent();

    void TriggerMajorModuleCategorySelectedEvent();

    void TriggerMajorModuleCategoryUnselectedEvent();

    void TriggerMinorModuleCategorySelectedEvent();

    void TriggerMinorModuleCategoryUnselectedEvent();
}
