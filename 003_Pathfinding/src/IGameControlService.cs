/*
 * Service for game flow and player control modes. It covers starting a game, levels, returning to
 * the main menu, pausing, and the hero stats and inventory panels. It also holds the module
 * construction and destruction modes and the room power toggle mode.
 */
using Cyrotor.Unity.Framework;

public interface IGameControlService : IService
{
    event RoomPowerModeChangedEventHandler OnRoomPowerToggleModeChanged;

    event HeroStatsPanelChangedEventHandler OnHeroStatsPanelChanged;

    /// <summary>
    /// The property is read-only; SetRoomPowerToggleMode changes it, and
    /// OnRoomPowerToggleModeChanged carries the new on/off value.
    /// </summary>
    bool RoomPowerMode { get; }

    string ConstructionModuleName { get; set; }

    bool MultipleModuleConstructionsMode { get; set; }

    bool IsMajorModuleCategorySelected { get; set; }

    bool IsMinorModuleCategorySelected { get; set; }

    bool ModuleDestructionMode { get; set; }

    void SetRoomPowerToggleMode(bool on);

    void StartNewGame();

    void GoBackToMainMenu();

    void StartLevel();

    void NextLevel();

    /// <summary>
    /// displayInventory defaults to true when the caller leaves it out.
    /// </summary>
    void SetHeroStatsPanel(bool on, bool displayInventory = true);

    void ToggleHeroStatsPanel();

    void SetGeneralInventoryPanel(bool on);

    void LevelUpSelectedHero();

    void ToggleGamePause();

    void SetGamePause(bool paused);
}
