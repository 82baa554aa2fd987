using System;
using System.IO;
using System.Reflection;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime;
using UnityEngine;
using Xunit;
using Application = Cyrotor.Unity.Framework.Application;

namespace Tests
{
	public class MenusTests
	{
		private static MainMenuPanel ShowMainMenu()
		{
			ViewScene.Boot();
			return SingletonManager.Get<MainMenuPanel>();
		}

		[Fact]
		public void Disclaimer()
		{
			MenusTests.ShowMainMenu();
			DisclaimerPanel disclaimer = SingletonManager.Get<DisclaimerPanel>();
			Assert.True(disclaimer.IsVisible);

			MenuScene.Click(disclaimer, "OnAgreeButtonClick");
			Assert.False(disclaimer.IsVisible);
			Assert.Equal("Y", Application.Registry.GetValue(DisclaimerPanel.RegistryDisclaimerAcceptedKey));
			SingletonManager.Get<MainMenuScreen>().Hide(true);
			SingletonManager.Get<MainMenuScreen>().Show();
			Host.RunFrames(3);
			Assert.False(disclaimer.IsVisible);

			disclaimer.Show();
			MenuScene.Click(disclaimer, "OnRefuseButtonClick");
			Assert.True(Host.QuitRequested);
		}

		[Fact]
		public void MainMenuContinue()
		{
			MainMenuPanel menu = MenusTests.ShowMainMenu();
			AgeTransform continueButton = GuiScene.Field<AgeControlButton>(menu, "continueButton").AgeTransform;
			Assert.False(continueButton.Enable);

			PlayerPrefs.SetString("SaveValidationKey", "Menus");
			string save = (string)typeof(Dungeon).GetMethod("GetGameSaveFilePath", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(save));
			File.WriteAllText(save, string.Empty);
			menu.Hide(true);
			menu.Show();
			Assert.True(continueButton.Enable);
			Assert.Equal("%ContinueOKTooltip", continueButton.GetComponent<AgeTooltip>().Content);

			// A new game over a save asks first; No keeps the menu.
			MenuScene.Click(menu, "OnNewGameButtonClick");
			Assert.True(SingletonManager.Get<RequesterPanel>().IsVisible);
			MenuScene.Click(SingletonManager.Get<RequesterPanel>(), "OnNoButtonClicked");
			Assert.True(menu.IsVisible);
			Assert.IsType<RuntimeState_OutGame>(Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState);
		}

		[Fact]
		public void Options()
		{
			MainMenuPanel menu = MenusTests.ShowMainMenu();
			OptionsPanel options = SingletonManager.Get<OptionsPanel>();
			IAudioVolumeService volumes = Services.GetService<IAudioVolumeService>();
			IGameResolutionService resolution = Services.GetService<IGameResolutionService>();
			MenuScene.Click(menu, "OnOptionsButtonClick");
			Assert.True(options.IsVisible);

			MenuScene.Click(options, "OnFullStrechedResButtonClick");
			Assert.Equal(GameResolutionType.FullStreched, resolution.CurrentResolution.Type);
			Assert.True(GuiScene.Field<AgeControlToggle>(options, "fullStrechedToggle").State);
			MenusTests.DragMasterVolume(options, 50f);
			Assert.Equal(0.5f, volumes.GetMasterVolume());
			Assert.Equal("50", GuiScene.Field<AgePrimitiveLabel>(options, "masterVolValue").Text);
			MenuScene.Click(options, "OnConfirmButtonClick");
			Assert.False(options.IsVisible);
			Assert.Equal(0.5f, Application.Registry.GetValue<float>("Options/Audio/MasterVolume"));
			Assert.Equal("FullStretched", Application.Registry.GetValue("Options/GFX/GameResolution"));

			// Cancel puts back what was confirmed.
			MenuScene.Click(menu, "OnOptionsButtonClick");
			MenuScene.Click(options, "OnBestStrechedSameRatioResButtonClick");
			MenusTests.DragMasterVolume(options, 20f);
			Assert.Equal(0.2f, volumes.GetMasterVolume());
			MenuScene.Click(options, "OnCancelButtonClick");
			Assert.Equal(0.5f, volumes.GetMasterVolume());
			Assert.Equal(GameResolutionType.FullStreched, resolution.CurrentResolution.Type);
		}

		/// <summary>
		/// Drags the master volume's knob with the mouse along its track to the value.
		/// </summary>
		private static void DragMasterVolume(OptionsPanel options, float value)
		{
			AgeControlSlider slider = GuiScene.Field<AgeControlSlider>(options, "masterVolSlider");
			AgeTransform knob = slider.GetComponent<AgeTransform>();
			Rect position;
			knob.ComputeGlobalPosition(out position);
			Host.MousePosition = new Vector3(position.x + position.width / 2f, Screen.height - position.y - position.height / 2f, 0f);
			Host.RunFrame();
			Host.SetMouseButton(0, true);
			Host.RunFrame();
			Host.MousePosition += new Vector3((value - slider.CurrentValue) / (slider.MaxValue - slider.MinValue) * knob.GetParent().Width, 0f, 0f);
			Host.RunFrame();
			Host.SetMouseButton(0, false);
			Host.RunFrame();
		}

		[Fact]
		public void Credits()
		{
			MainMenuPanel menu = MenusTests.ShowMainMenu();
			CreditsPanel credits = SingletonManager.Get<CreditsPanel>();
			MenuScene.Click(menu, "OnCreditsButtonClick");
			Assert.True(credits.IsVisible);
			MenuScene.Click(credits, "OnQuitButtonClick");
			Assert.False(credits.IsVisible);
		}

		[Fact]
		public void Quit()
		{
			MainMenuPanel menu = MenusTests.ShowMainMenu();
			RequesterPanel requester = SingletonManager.Get<RequesterPanel>();
			MenuScene.Click(menu, "OnQuitButtonClick");
			Assert.True(requester.IsVisible);
			MenuScene.Click(requester, "OnNoButtonClicked");
			Assert.False(requester.IsVisible);
			Assert.False(Host.QuitRequested);

			// A requester that the result handler opens stays shown.
			requester.SetContentAndShow("%RequesterPanelTitle", result => requester.SetContentAndShow("%QuitGameConfirm", none => { }));
			MenuScene.Click(requester, "OnOkButtonClicked");
			Assert.True(requester.IsVisible);
			MenuScene.Click(requester, "OnOkButtonClicked");

			MenuScene.Click(menu, "OnQuitButtonClick");
			MenuScene.Click(requester, "OnYesButtonClicked");
			Assert.True(Host.QuitRequested);
		}

		[Fact]
		public void Pause()
		{
			DungeonScene.Create(1);
			SingletonManager.Get<TutorialPanel>().Hide(true);
			IGameControlService control = Services.GetService<IGameControlService>();
			GamePausePanel pause = SingletonManager.Get<GamePausePanel>();

			control.ToggleGamePause();
			Host.RunFrames(3);
			float time = Time.time;
			Host.RunFrames(10);
			Assert.Equal(time, Time.time);
			Assert.True(pause.IsVisible);

			control.ToggleGamePause();
			Host.RunFrames(3);
			Assert.True(Time.time > time);
			Assert.False(pause.IsVisible);

			// The game menu pauses while open.
			GameMenuPanel menu = SingletonManager.Get<GameMenuPanel>();
			menu.Show();
			Host.RunFrames(3);
			Assert.Equal(0f, Time.timeScale);
			MenuScene.Click(menu, "OnResumeButtonClick");
			Assert.Equal(1f, Time.timeScale);
			Assert.False(menu.IsVisible);
		}

		[Fact]
		public void TutorialPages()
		{
			DungeonScene.Create(1);
			TutorialPanel tutorial = SingletonManager.Get<TutorialPanel>();
			TutorialPagePanel[] pages = tutorial.GetComponentsInChildren<TutorialPagePanel>();
			AgePrimitiveLabel label = GuiScene.Field<AgePrimitiveLabel>(tutorial, "pageLabel");
			tutorial.Hide(true);
			MenuScene.Click(SingletonManager.Get<MainGameScreen>(), "OnMenuButtonClick");
			MenuScene.Click(SingletonManager.Get<GameMenuPanel>(), "OnTutorialButtonClick");
			Assert.True(tutorial.IsVisible);
			Assert.Equal("1/3", label.Text);
			Assert.True(pages[0].IsVisible);

			MenuScene.Click(tutorial, "OnNextButtonClick");
			MenuScene.Click(tutorial, "OnNextButtonClick");
			Assert.Equal("3/3", label.Text);
			Assert.True(pages[2].IsVisible);
			Assert.False(pages[0].IsVisible);
			Assert.True(GuiScene.Field<AgeControlButton>(tutorial, "playButton").AgeTransform.Visible);
			MenuScene.Click(tutorial, "OnNextButtonClick");
			Assert.Equal("3/3", label.Text);

			MenuScene.Click(tutorial, "OnPreviousButtonClick");
			Assert.Equal("2/3", label.Text);
			Assert.True(pages[1].IsVisible);
			MenuScene.Click(tutorial, "OnSkipButtonClick");
			Host.RunFrames(40);
			Assert.False(tutorial.IsVisible);
		}
	}
}
