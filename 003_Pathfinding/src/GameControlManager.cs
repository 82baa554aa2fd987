/*
 * Central controller for game flow and in-game UI modes. It binds the GUI and game-event services,
 * then registers itself as IGameControlService. Starting and stopping the game go through the
 * runtime's state machine. The isGameStarted flag makes each start pair with a stop: a second
 * start or a stop with no game running only logs an error. Level changes are built from these two
 * steps. The class also switches the room-power cursor, the hero stats and inventory panels, and
 * pause via Time.timeScale. It raises its own events so listeners can follow mode and panel
 * changes.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Runtime;
using UnityEngine;
using System.Collections;

public class GameControlManager : Manager, IGameControlService, IService
{
    [SerializeField]
    private Texture2D roomPowerToggleCursorTexture;
    /// <summary>
    /// Cached on first SetHeroStatsPanel call; ToggleHeroStatsPanel reads it, so that call needs a
    /// prior SetHeroStatsPanel.
    /// </summary>
    private HeroListPanel heroListPanel;
    private IGuiService guiManager;
    private IGameEventService gameEventManager;
    /// <summary>
    /// Guards StartGame and StopGame so state-machine transitions alternate between game and
    /// out-of-game.
    /// </summary>
    private bool isGameStarted;

    public event RoomPowerModeChangedEventHandler OnRoomPowerToggleModeChanged;

    public event HeroStatsPanelChangedEventHandler OnHeroStatsPanelChanged;

    public bool RoomPowerMode { get; private set; }

    public string ConstructionModuleName { get; set; }

    public bool MultipleModuleConstructionsMode { get; set; }
    
    public bool IsMajorModuleCategorySelected { get; set; }

    public bool IsMinorModuleCategorySelected { get; set; }

    public bool ModuleDestructionMode { get; set; }

    public override IEnumerator BindServices()
    {
        yield return (base.BindServices());
        base.SetLastError(0, "Waiting for service dependencies...");
        // The GUI service must be bound before SetRoomPowerToggleMode, and the event service
        // before StopGame, since both dereference these fields.
        yield return (base.BindService<IGuiService>(delegate(IGuiService service)
        {
            this.guiManager = service;
        }));
        yield return (base.BindService<IGameEventService>(delegate(IGameEventService service)
        {
            this.gameEventManager = service;
        }));
        Services.AddService<IGameControlService>(this);
    }

    /// <summary>
    /// Swaps the cursor texture on entry and restores the default on exit, then notifies listeners
    /// with the new mode.
    /// </summary>
    public void SetRoomPowerToggleMode(bool on)
    {
        this.RoomPowerMode = on;
        if (on)
        {
            this.guiManager.ChangeCursor(this.roomPowerToggleCursorTexture, CursorMode.Auto);
        }
        else
        {
            this.guiManager.ChangeCursorToDefault();
        }
        if (this.OnRoomPowerToggleModeChanged != null)
        {
            this.OnRoomPowerToggleModeChanged(on);
        }
    }

    public void StartNewGame()
    {
        // The dungeon reset happens even if StartGame then refuses because a game is already
        // running.
        Dungeon.ResetGame();
        this.StartGame();
    }
    
    public void GoBackToMainMenu()
    {
        this.StopGame();
    }

    /// <summary>
    /// Stop then start, so a level restart goes through the out-of-game state; it logs an error and
    /// skips the stop if no game is running.
    /// </summary>
    public void StartLevel()
    {
        this.StopGame();
        this.StartGame();
    }

    public void NextLevel()
    {
        // Persistent data is saved and LoadSavedGame cleared before the restart, so the new level
        // starts fresh at current level + 1, e.g. level 3 leads to 4.
        SingletonManager.Get<Dungeon>(true).SaveLevelPersistentData();
        Dungeon.LoadSavedGame = false;
        Dungeon.NextLevel = SingletonManager.Get<Dungeon>(true).Level + 1;
        this.StartLevel();
    }

    public void SetHeroStatsPanel(bool on, bool displayInventory = true)
    {
        MainGameScreen screen;
        if (this.heroListPanel == null)
        {
            this.heroListPanel = SingletonManager.Get<HeroListPanel>(true);
        }

        // The general inventory panel follows the stats panel only when both on and
        // displayInventory are true; turning stats off always hides it.
        this.heroListPanel.OnFocus(on);

        screen = SingletonManager.Get<MainGameScreen>(true);
        if (screen != null)
        {
            screen.ToggleGeneralInventoryPanel(on && displayInventory);
        }

        if (this.OnHeroStatsPanelChanged != null)
        {
            this.OnHeroStatsPanelChanged(on);
        }
    }

    public void SetGeneralInventoryPanel(bool on)
    {
        MainGameScreen screen;

        screen = SingletonManager.Get<MainGameScreen>(true);
        if (screen != null)
        {
            if (on)
            {
                // Any competing inventory panel is closed first, then the general panel opens with
                // the dungeon's general inventory as its argument.
                screen.CloseConcurrentInventoryPanel(screen.GeneralInventoryPanel);
                screen.DisplayInventoryPanel(screen.GeneralInventoryPanel, new object[1]
	            {
		            SingletonManager.Get<Dungeon>(true).GeneralInventory
	            });

            }
            else
            {
                screen.GeneralInventoryPanel.Hide(false);
            }
        }
    }

    public void LevelUpSelectedHero()
    {
        if (Hero.SelectedHero != null)
        {
            Hero.SelectedHero.LevelUp(true, true);
        }
    }

    /// <summary>
    /// A time scale of exactly 0 counts as paused, so this unpauses; any other value pauses.
    /// </summary>
    public void ToggleGamePause()
    {
        this.SetGamePause(!(Time.timeScale == 0f));
    }

    public void SetGamePause(bool paused)
    {
        GamePausePanel screen = SingletonManager.Get<GamePausePanel>(true);

        if (paused)
        {
            // Pausing sets timeScale to 0 and unpausing to 1, so any other time scale in effect
            // before pausing comes back as 1.
            Time.timeScale = 0f;
            screen.Show(new object[0]);
        }
        else
        {
            Time.timeScale = 1f;
            screen.Hide(false);
        }
    }

    private void StartGame()
    {
        if (this.isGameStarted)
        {
            Diagnostics.LogError("Trying to start the game but game is already started!");
            return;
        }
        IRuntimeService service = Cyrotor.Unity.Framework.Services.GetService<IRuntimeService>();
        Diagnostics.Assert(service != null);
        service.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_Game), new object[0]);
        this.isGameStarted = true;
    }

    private void StopGame()
    {
        if (!this.isGameStarted)
        {
            Diagnostics.LogError("Trying to stop the game but game is not started!");
            return;
        }

        // Listeners are notified before the state change to out-of-game is posted.
        this.gameEventManager.TriggerGameStoppedEvent();

        IRuntimeService service = Cyrotor.Unity.Framework.Services.GetService<IRuntimeService>();
        Diagnostics.Assert(service != null);
        service.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), new object[0]);
        this.isGameStarted = false;
    }


    public void ToggleHeroStatsPanel()
    {
        this.SetHeroStatsPanel(!this.heroListPanel.Focused, true);
    }
}
