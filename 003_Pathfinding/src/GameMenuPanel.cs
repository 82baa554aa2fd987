/*
 * In-game menu. Show pauses the game and sets the menu toggle; Hide unpauses and clears it, and
 * every exit path below goes through Hide. Save-and-quit and main-menu ask for confirmation
 * through the shared RequesterPanel and act only on Yes; save-and-quit saves the dungeon before
 * leaving. The options and tutorial buttons open those panels without hiding the menu.
 */
using UnityEngine;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.Steam;

public class GameMenuPanel : SingletonGuiPanel
{
    [SerializeField]
    private AgeControlToggle gameMenuToggle;

    [SerializeField]
    private AgeControlButton saveQuitButton;

    public void OnResumeButtonClick(GameObject gameObject)
    {
        Hide(false);
    }

    public void OnSaveQuitButtonClick(GameObject gameObject)
    {
        SingletonManager.Get<RequesterPanel>().SetContentAndShow("%SaveAndQuitConfirm", OnSaveQuitConfirmResult, RequesterPanel.ButtonsMode.YesNo, "%RequesterPanelTitle");
    }

    private void OnSaveQuitConfirmResult(RequesterPanel.Result result)
    {
        // Hide comes first, unpausing the game, then the save, then the return to the main menu.
        if (result == RequesterPanel.Result.Yes)
        {
            Hide(false);
            SingletonManager.Get<Dungeon>().SaveGameData();
            Services.GetService<IGameControlService>().GoBackToMainMenu();
        }
    }

    public void OnOptionsButtonClick(GameObject gameObject)
    {
        SingletonManager.Get<OptionsPanel>().Show();
    }

    public void OnTutorialButtonClick(GameObject gameObject)
    {
        SingletonManager.Get<TutorialPanel>().StartTutorial(0f);
    }

    public void OnMainMenuButtonClick(GameObject gameObject)
    {
        SingletonManager.Get<RequesterPanel>().SetContentAndShow("%GoToMainMenuConfirm", OnMainMenuConfirmResult, RequesterPanel.ButtonsMode.YesNo, "%RequesterPanelTitle");
    }

    private void OnMainMenuConfirmResult(RequesterPanel.Result result)
    {
        if (result == RequesterPanel.Result.Yes)
        {
            Hide(false);
            Services.GetService<IGameControlService>().GoBackToMainMenu();
        }
    }

    public override void Show(params object[] parameters)
    {
        // The game is paused before the base Show runs.
        Services.GetService<IGameControlService>().SetGamePause(true);
        gameMenuToggle.State = true;
        // Save-and-quit is enabled only in Strategy mode. Its tooltip key follows that state:
        // %SaveQuitOKTooltip when enabled, %SaveQuitKOTooltip otherwise.
        saveQuitButton.AgeTransform.Enable = SingletonManager.Get<Dungeon>().CurrentGameMode == GameMode.Strategy;
        saveQuitButton.GetComponent<AgeTooltip>().Content = "%SaveQuit" + (saveQuitButton.AgeTransform.Enable ? "OK" : "KO") + "Tooltip";
        base.Show(parameters);
    }

    public override void Hide(bool instant = false)
    {
        Services.GetService<IGameControlService>().SetGamePause(false);
        gameMenuToggle.State = false;
        base.Hide(instant);
    }
}
