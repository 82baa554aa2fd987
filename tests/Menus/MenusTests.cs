using System;
using System.IO;
using System.Reflection;
using Cyrotor.Unity.Framework;
using UnityEngine;
using Xunit;
using Application = Cyrotor.Unity.Framework.Application;

namespace Tests
{
	public class MenusTests : IDisposable
	{
		public void Dispose()
		{
			AgeLocalizer.Instance = null;
		}

		private static MainMenuPanel ShowMainMenu()
		{
			new RuntimeState_OutGame().Begin();
			Host.RunFrames(5);
			Assert.True(SingletonManager.Get<MainMenuScreen>().IsVisible);
			return SingletonManager.Get<MainMenuPanel>();
		}

		[Fact]
		public void Disclaimer()
		{
			MenuScene.Create();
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
		public void MainMenuNewGame()
		{
			MenuScene.Create();
			MainMenuPanel menu = MenusTests.ShowMainMenu();
			IGameControlService control = Services.GetService<IGameControlService>();

			MenuScene.Click(menu, "OnNewGameButtonClick");
			Assert.False(menu.IsVisible);
			Assert.False(SingletonManager.Get<MainMenuCamera>().camera.enabled);
			Assert.False(SingletonManager.Get<MoviePanel>().IsVisible);
			Assert.Equal(new[] { "StartNewGame" }, ViewScene.Calls(control));
			Assert.False(Dungeon.LoadSavedGame);
		}

		[Fact]
		public void MainMenuContinue()
		{
			MenuScene.Create();
			MainMenuPanel menu = MenusTests.ShowMainMenu();
			IGameControlService control = Services.GetService<IGameControlService>();
			AgeTransform continueButton = MenuScene.Field<AgeControlButton>(menu, "continueButton").AgeTransform;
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
			Assert.Empty(ViewScene.Calls(control));

			MenuScene.Click(menu, "OnContinueButtonClick");
			Assert.True(Dungeon.LoadSavedGame);
			Assert.Equal(new[] { "StartNewGame" }, ViewScene.Calls(control));
		}

		[Fact]
		public void Options()
		{
			MenuScene.Create();
			MainMenuPanel menu = MenusTests.ShowMainMenu();
			OptionsPanel options = SingletonManager.Get<OptionsPanel>();
			IAudioVolumeService volumes = Services.GetService<IAudioVolumeService>();
			IGameResolutionService resolution = Services.GetService<IGameResolutionService>();
			MenuScene.Click(menu, "OnOptionsButtonClick");
			Assert.True(options.IsVisible);

			MenuScene.Click(options, "OnFullStrechedResButtonClick");
			Assert.Equal(GameResolutionType.FullStreched, resolution.CurrentResolution.Type);
			Assert.True(MenuScene.Field<AgeControlToggle>(options, "fullStrechedToggle").State);
			MenusTests.DragMasterVolume(options, 50f);
			Assert.Equal(0.5f, volumes.GetMasterVolume());
			Assert.Equal("50", MenuScene.Field<AgePrimitiveLabel>(options, "masterVolValue").Text);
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

		private static void DragMasterVolume(OptionsPanel options, float value)
		{
			AgeControlSlider slider = MenuScene.Field<AgeControlSlider>(options, "masterVolSlider");
			slider.OnDragObject = options.gameObject;
			slider.OnDragMethod = "OnMasterVolumeSliderDrag";
			slider.CurrentValue = value;
			slider.MouseEnter(Vector2.zero);
			slider.MouseDown(Vector2.zero);
			slider.MouseDrag(Vector2.zero);
			slider.MouseUp(Vector2.zero);
		}

		[Fact]
		public void Credits()
		{
			MenuScene.Create();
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
			MenuScene.Create();
			MainMenuPanel menu = MenusTests.ShowMainMenu();
			RequesterPanel requester = SingletonManager.Get<RequesterPanel>();
			MenuScene.Click(menu, "OnQuitButtonClick");
			Assert.True(requester.IsVisible);
			MenuScene.Click(requester, "OnNoButtonClicked");
			Assert.False(requester.IsVisible);
			Assert.False(Host.QuitRequested);

			MenuScene.Click(menu, "OnQuitButtonClick");
			MenuScene.Click(requester, "OnYesButtonClicked");
			Assert.True(Host.QuitRequested);
		}

		[Fact]
		public void Pause()
		{
			MenuScene.Create(typeof(GameControlManager), typeof(GameEventManager));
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
			ViewScene.Singleton<Dungeon>();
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
			MenuScene.Create();
			TutorialPanel tutorial = SingletonManager.Get<TutorialPanel>();
			TutorialPagePanel[] pages = tutorial.GetComponentsInChildren<TutorialPagePanel>();
			AgePrimitiveLabel label = MenuScene.Field<AgePrimitiveLabel>(tutorial, "pageLabel");
			MenuScene.Click(SingletonManager.Get<GameMenuPanel>(), "OnTutorialButtonClick");
			Assert.True(tutorial.IsVisible);
			Assert.Equal("1/3", label.Text);
			Assert.True(pages[0].IsVisible);

			MenuScene.Click(tutorial, "OnNextButtonClick");
			MenuScene.Click(tutorial, "OnNextButtonClick");
			Assert.Equal("3/3", label.Text);
			Assert.True(pages[2].IsVisible);
			Assert.False(pages[0].IsVisible);
			Assert.True(MenuScene.Field<AgeControlButton>(tutorial, "playButton").AgeTransform.Visible);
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
