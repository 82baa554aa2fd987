using System;
using System.Linq;
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Gui.Proxies;
using Cyrotor.Unity.Localization;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.Steam;
using Cyrotor.Unity.View;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// The boot managers the menus talk to, with the menus' gui scene handed to the gui manager:
	/// the main menu screen and its panels, the requester, options, credits, movie, game menu, pause
	/// and tutorial panels, and the menu camera. The game control service is faked unless given.
	/// </summary>
	internal static class MenuScene
	{
		public static GameObject Create(params Type[] managers)
		{
			GameObject root = ViewScene.Create(new[] { typeof(GuiManager), typeof(LocalizationManager), typeof(ViewManager), typeof(OutGameView), typeof(AudioManager), typeof(AudioVolumeManager), typeof(GameResolutionManager) }.Concat(managers).ToArray());
			string data = System.IO.Path.Combine(AppContext.BaseDirectory, "Public");
			Databases.LoadDatabase<GuiElement>(System.IO.Path.Combine(data, "Gui", "GuiElements.xml"));
			// As the runtime's module does before the out-game view.
			Databases.LoadDatabase<LayeredMusicDefinition>(System.IO.Path.Combine(data, "Databases", "LayeredMusics.xml"));
			root.GetComponent<LocalizationManager>().LocalizationFolder = System.IO.Path.Combine(data, "Localization");
			root.GetComponent<AudioManager>().ProjectFilePath = System.IO.Path.Combine(data, "Audio", "Master.txt");
			ViewScene.Set(root.GetComponent<OutGameView>(), "mainMenuScreenName", "MainMenuScreen");
			ViewScene.Set(root.GetComponent<GameResolutionManager>(), "gameWidth", 1280);
			ViewScene.Set(root.GetComponent<GameResolutionManager>(), "gameHeight", 720);
			ViewScene.Fake<ICameraService>();
			ViewScene.Fake<IRuntimeService>();
			ViewScene.Fake<ISteamService>();
			ViewScene.Fake<IInputService>();
			if (!managers.Contains(typeof(GameControlManager)))
			{
				ViewScene.Fake<IGameControlService>();
			}
			ViewScene.Start(root);
			DungeonScene.RunUntil(() => Services.GetService<IGuiService>() != null && Services.GetService<ILocalizationService>() != null && Services.GetService<IAudioVolumeService>() != null && Services.GetService<IGameControlService>() != null);
			AgeLocalizer.Instance = new GuiLocalizationProxy();
			GuiScreen.CurrentScreen = null;

			new GameObject("MainMenuCamera").AddComponent<Camera>().gameObject.AddComponent<MainMenuCamera>();
			GameObject scene = GuiTests.Element<AgeTransform>("Gui", null, new Rect(0f, 0f, 100f, 100f)).gameObject;
			foreach (Type type in new[] { typeof(MainMenuScreen), typeof(MainMenuPanel), typeof(DisclaimerPanel), typeof(RequesterPanel), typeof(OptionsPanel), typeof(CreditsPanel), typeof(MoviePanel), typeof(GameMenuPanel), typeof(GamePausePanel), typeof(TutorialPanel) })
			{
				GameObject panel = GuiTests.Element<AgeTransform>(type.Name, scene.transform, new Rect(0f, 0f, 100f, 100f)).gameObject;
				if (type == typeof(TutorialPanel))
				{
					panel.AddComponent<AgeModifierAlpha>();
				}
				DungeonScene.Wire((MonoBehaviour)panel.AddComponent(type), 2);
			}
			MenuScene.Field<AgePrimitiveMovie_AVProWindowsMedia>(SingletonManager.Get<MoviePanel>(), "movieCpnt").PlaybackCompleteTarget = SingletonManager.Get<MoviePanel>().gameObject;
			MenuScene.Field<AgeControlButton>(SingletonManager.Get<MainMenuPanel>(), "continueButton").gameObject.AddComponent<AgeTooltip>();
			MenuScene.Field<AgeControlButton>(SingletonManager.Get<GameMenuPanel>(), "saveQuitButton").gameObject.AddComponent<AgeTooltip>();
			ViewScene.Set(SingletonManager.Get<OptionsPanel>(), "displayedVolumeMultiplier", 100f);
			foreach (AgeControlSlider slider in scene.GetComponentsInChildren<AgeControlSlider>())
			{
				slider.MaxValue = 100f;
			}
			ViewScene.Set(SingletonManager.Get<TutorialPanel>(), "pages", Enumerable.Range(1, 3).Select(page => GuiTests.Element<TutorialPagePanel>("Page" + page, SingletonManager.Get<TutorialPanel>().transform, new Rect(0f, 0f, 100f, 100f))).ToArray());
			GuiTests.LoadScene(root.GetComponent<GuiManager>(), scene);
			Host.RunFrame();
			return root;
		}

		/// <summary>
		/// A serialised field of a panel, as the scene set it.
		/// </summary>
		public static T Field<T>(Component panel, string name)
		{
			return (T)panel.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel);
		}

		/// <summary>
		/// Clicks a button of the panel that calls the named handler, as the scene's buttons do.
		/// </summary>
		public static void Click(Component panel, string handler)
		{
			AgeControlButton button = GuiTests.Element<AgeControlButton>(handler, panel.transform, new Rect(0f, 0f, 10f, 10f));
			button.OnActivateObject = panel.gameObject;
			button.OnActivateMethod = handler;
			button.MouseEnter(Vector2.zero);
			button.MouseDown(Vector2.zero);
			button.MouseUp(Vector2.zero);
			Host.RunFrames(3);
		}
	}
}
