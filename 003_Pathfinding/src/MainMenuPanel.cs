/*
 * Runs the main menu. On load it builds the localized version line and pre-loads child textures.
 * On show it enables Continue only when a save file exists. Its click handlers lead to new game,
 * continue, options, credits, the two web pages and quit. New game and continue both go through
 * PrepareForNewGame, which switches input to mouse and keyboard, stops all music, hides the menu
 * and turns off the menu camera. The two paths differ in the Dungeon.LoadSavedGame flag set
 * beforehand and in whether the intro movie plays first.
 */
using System;
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.View;
using System.Diagnostics;
using UnityEngine;
using System.Collections;


public class MainMenuPanel : SingletonGuiPanel
{
	[SerializeField]
	private AgePrimitiveLabel	versionLabel;

	[SerializeField]
	private AgeControlButton continueButton;

	protected override IEnumerator	OnLoad()
	{
		yield return base.OnLoad();

		// Any $Application or $Version placeholder in the localized format is replaced by the next
		// two lines, with each value wrapped in inline formatting tags; for Major 1, Minor 2,
		// Revision 3 the numeric part reads "1.2.3" after the version label.
		versionLabel.Text = AgeLocalizer.Instance.LocalizeString("%GameMenuVersionFormat");
		versionLabel.Text = versionLabel.Text.Replace("$Application", "#4D4D4D#" + Cyrotor.Unity.Framework.Application.Name);
		versionLabel.Text = versionLabel.Text.Replace("$Version", "#REVERT##94116E#" + Cyrotor.Unity.Framework.Application.Version.Label + "#REVERT# #4D4D4D#" + Cyrotor.Unity.Framework.Application.Version.Major + "." + Cyrotor.Unity.Framework.Application.Version.Minor + "." + Cyrotor.Unity.Framework.Application.Version.Revision + "#REVERT#");

		// Forces textures to be displayed without GC at first usage 
		DynamicTextureAutoLoader[] dynamicTextureLoaders = GetComponentsInChildren<DynamicTextureAutoLoader>();
		foreach (DynamicTextureAutoLoader dynamicTextureLoader in dynamicTextureLoaders)
		{
			dynamicTextureLoader.AutoLoad();
		}
	}

	public override void Show(params object[] parameters)
	{
		// NOTE : "Enable" is false when there is no savegame
		continueButton.AgeTransform.Enable = Dungeon.HasSaveFile();
		// The tooltip key is built from the Enable value just set, so it resolves to
		// %ContinueOKTooltip or %ContinueKOTooltip; this line must stay after the Enable
		// assignment.
		continueButton.GetComponent<AgeTooltip>().Content = "%Continue" + (continueButton.AgeTransform.Enable ? "OK" : "KO") + "Tooltip";
		
		base.Show(parameters);
	}
	
	#region On Click Events
	private void OpenForumURL()
	{
		Process.Start(new ProcessStartInfo("http://forums.studio.example/forumdisplay.php?29-Dungeon-of-the-Endless") { UseShellExecute = true });
	}

	private void OpenWebsiteURL()
	{
		Process.Start(new ProcessStartInfo("http://www.studio.example/") { UseShellExecute = true });
	}

	// Called by other OnClick functions to trigger global behaviors
	private void PrepareForNewGame()
	{
		Cyrotor.Unity.Framework.Services.GetService<IInputService>().SetInputMode(InputMode.MouseKeyboard);

		// Stops audioma (BGM+Layers)
		var audio = Cyrotor.Unity.Framework.Services.GetService<IAudioLayeredMusicService>();
		audio.StopAllMusics();

		// Menu's cleanup
		this.Hide(false);
		SingletonManager.Get<MainMenuCamera>().camera.enabled = false;
	}

	public void OnNewGameButtonClick(GameObject gameObject)
	{
		// Set before any confirmation, so the flag is already false on both paths that reach
		// StartNewGame.
		Dungeon.LoadSavedGame = false;
		
		if (Dungeon.HasSaveFile())
			SingletonManager.Get<RequesterPanel>().SetContentAndShow("%NewGameWhileSavedGameConfirm", OnNewGameConfirm, RequesterPanel.ButtonsMode.YesNo);
		else
			StartNewGame();
	}
	
	private void OnNewGameConfirm(RequesterPanel.Result result)
	{
		if (result == RequesterPanel.Result.Yes)
			StartNewGame();
	}
	
	// Launches a brand new game by initiate the movie player
	private void StartNewGame()
	{
		PrepareForNewGame();

		// Only the movie is shown here; the movie panel starts the game itself once playback ends
		// or is skipped.
		SingletonManager.Get<MoviePanel>(true).Show();
	}

	public void OnContinueButtonClick(GameObject gameObject)
	{
		// Unlike the new-game path, no movie plays: the game control service is asked to start
		// right away, with this flag already true.
		Dungeon.LoadSavedGame = true;
		
		PrepareForNewGame();

		Cyrotor.Unity.Framework.Services.GetService<IGameControlService>().StartNewGame();
	}

	public void OnOptionsButtonClick(GameObject gameObject)
	{
		SingletonManager.Get<OptionsPanel>(true).Show();
	}

	public void OnQuitButtonClick(GameObject gameObject)
	{
		SingletonManager.Get<RequesterPanel>().SetContentAndShow("%QuitGameConfirm", OnQuitConfirmResult, RequesterPanel.ButtonsMode.YesNo);
	}
	
	private void OnQuitConfirmResult(RequesterPanel.Result result)
	{
		if (result == RequesterPanel.Result.Yes)
			UnityEngine.Application.Quit();
	}

	public void OnCreditsButtonClick(GameObject gameObject)
	{
		SingletonManager.Get<CreditsPanel>(true).Show();
	}

	#endregion
}
