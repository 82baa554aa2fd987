/*
 * Event-handler delegates and small enums used across the game's services. IGameEventService
 * declares its events with most of these delegates. IGameControlService uses
 * RoomPowerModeChangedEventHandler and HeroStatsPanelChangedEventHandler, IAudioVolumeService uses
 * OnAudioVolumesChangedEventHandler, and IGameResolutionService uses
 * OnGameResolutionChangedEventHandler. The enums name the game mode, the resolution strategy,
 * sprite animation directions and template tag categories.
 */
using UnityEngine;

public delegate void DisplayedHeroStatsRefreshedEventHandler(Hero displayedHero);

public delegate void DungeonFIDSChangedEventHandler();

public delegate void DungeonTurnChangedEventHandler();

public delegate void HeroListChangedEventHandler();

public delegate void HeroSelectionEventHandler(Hero selectedHero);

public delegate void HeroStatsPanelChangedEventHandler(bool on);

public delegate void GameModeChangedEventHandler();

public delegate void GameStoppedEventHandler();

public delegate void ItemListSelectedEventHandler(InventoryListPanel sender, InventoryItemPanel itemPanel);

public delegate void MajorModuleCategorySelectedEventHandler();

public delegate void MajorModuleCategoryUnselectedEventHandler();

public delegate void MinorModuleCategorySelectedEventHandler();

public delegate void MinorModuleCategoryUnselectedEventHandler();

public delegate void ModuleBuiltEventHandler(Cyrotor.StaticString moduleTypeName);

public delegate void OnAudioVolumesChangedEventHandler();

public delegate void OnGameResolutionChangedEventHandler();

public delegate void RoomPowerModeChangedEventHandler(bool on);

public delegate void RoomSelectionEventHandler(Room selectedRoom);

public enum GameMode
{
    Strategy,
    Action
}

/// <summary>
/// IGameResolutionService.SetGameResolutionType takes this value, and that interface has a
/// resolution property matching each of the four members.
/// </summary>
public enum GameResolutionType
{
    Native,
    BestPixelPerfect,
    BestStrechedSameRatio,
    FullStreched
}

public enum SpriteAnimDir
{
    Down,
    Up,
    Left,
    Right
}

public enum TemplateTagCategory
{
    Default,
    Door,
    Level,
    Room,
    RoomPack
}
