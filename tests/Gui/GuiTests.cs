using System;
using System.Collections.Generic;
using System.Reflection;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Gui.Proxies;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.Steam;
using Cyrotor.Unity.View;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class GuiTests
	{
		private static readonly string Public = System.IO.Path.Combine(AppContext.BaseDirectory, "Public");

		/// <summary>
		/// Boots the given managers with the gui elements the runtime loads and the camera and
		/// runtime services the gui manager waits for.
		/// </summary>
		private static GameObject Boot(params Type[] managers)
		{
			GameObject root = ViewScene.Create(managers);
			Assert.True(Databases.LoadDatabase<GuiElement>(System.IO.Path.Combine(GuiTests.Public, "Gui", "GuiElements.xml")));
			ViewScene.Fake<ICameraService>();
			ViewScene.Fake<IRuntimeService>();
			ViewScene.Fake<ISteamService>();
			ViewScene.Start(root);
			return root;
		}

		internal static T Element<T>(string name, Transform parent, Rect position) where T : Component
		{
			GameObject gameObject = new GameObject(name);
			gameObject.transform.parent = parent;
			AgeTransform ageTransform = gameObject.AddComponent<AgeTransform>();
			ageTransform.Position = position;
			return typeof(T) == typeof(AgeTransform) ? ageTransform as T : gameObject.AddComponent<T>();
		}

		/// <summary>
		/// Hands the gui manager the panels of a scene the test has built, as its scene load does
		/// once the engine has loaded the scene (the stand-in has no scenes to load).
		/// </summary>
		internal static void LoadScene(Cyrotor.Unity.Gui.GuiManager gui, GameObject scene)
		{
			scene.transform.parent = gui.transform;
			Dictionary<StaticString, Cyrotor.Unity.Gui.GuiPanel> panels = new Dictionary<StaticString, Cyrotor.Unity.Gui.GuiPanel>();
			foreach (Cyrotor.Unity.Gui.GuiPanel panel in scene.GetComponentsInChildren<Cyrotor.Unity.Gui.GuiPanel>())
			{
				panel.Initialize();
				typeof(Cyrotor.Unity.Gui.GuiPanel).GetProperty("IsVisible").SetValue(panel, false);
				panels.Add(panel.name, panel);
			}
			ViewScene.Set(gui, "panels", panels);
			typeof(Cyrotor.Unity.Gui.GuiManager).GetMethod("OnGuiSceneStateChange", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gui, new object[] { GuiSceneStateChangedEventArgs.GuiSceneState.Loaded });
		}

		[Fact]
		public void GuiManagersOperationQueueShowsOnePanelAfterAnotherInOrder()
		{
			GameObject root = GuiTests.Boot(typeof(GuiManager));
			GameObject scene = new GameObject("Gui");
			GuiPanel first = GuiTests.Element<GuiPanel>("First", scene.transform, new Rect(0f, 0f, 100f, 100f));
			GuiPanel second = GuiTests.Element<GuiPanel>("Second", scene.transform, new Rect(0f, 0f, 100f, 100f));
			GuiManager gui = root.GetComponent<GuiManager>();
			GuiTests.LoadScene(gui, scene);
			Host.RunFrame();

			gui.Show("First");
			gui.Show("Second");
			gui.Hide("First");
			List<string> states = new List<string>();
			for (int frame = 0; frame < 10; frame++)
			{
				string state = (first.IsVisible ? "First " : string.Empty) + (second.IsVisible ? "Second" : string.Empty);
				if (states.Count == 0 || states[states.Count - 1] != state)
				{
					states.Add(state);
				}
				Host.RunFrame();
			}

			Assert.Equal(new[] { "First ", "First Second", "Second" }, states);
			Assert.True(second.GetComponent<AgeTransform>().Visible);
			Assert.False(first.GetComponent<AgeTransform>().Visible);
		}

		[Fact]
		public void ALabelWhoseTextIsAKeyShowsTheLocalizedTextOfTheCurrentLanguageAndAnUnknownKeyShowsTheKey()
		{
			GameObject root = ViewScene.Create(typeof(LocalizationManager));
			root.GetComponent<LocalizationManager>().LocalizationFolder = System.IO.Path.Combine(GuiTests.Public, "Localization");
			ViewScene.Fake<ISteamService>();
			ViewScene.Start(root);
			Assert.Equal("english", root.GetComponent<LocalizationManager>().CurrentLanguage);
			AgeLocalizer.Instance = new GuiLocalizationProxy();
			try
			{
				AgePrimitiveLabel label = GuiTests.Element<AgePrimitiveLabel>("Label", null, new Rect(0f, 0f, 1000f, 20f));
				label.Font = new GameObject("Font").AddComponent<AgeFont>();

				label.Text = "%Notification_CrystalAttacked";
				Assert.Equal(new[] { "The crystal is under attack!" }, label.TextLines);
				label.Text = "%NoSuchKey";
				Assert.Equal(new[] { "%NoSuchKey" }, label.TextLines);
			}
			finally
			{
				AgeLocalizer.Instance = null;
			}
		}

		[Fact]
		public void ATooltipDescribedInTheDatabaseAppearsOverAControlThatHasOneAndGoesWhenTheMouseLeaves()
		{
			AgeManager.AutoInit = true;
			GameObject root = GuiTests.Boot(typeof(GuiManager), typeof(GuiTooltipManager));
			Assert.True(Databases.LoadDatabase<GuiTooltipDescription>(System.IO.Path.Combine(GuiTests.Public, "Gui", "GuiTooltipDescriptions.xml")));
			GuiTooltipManager tooltips = root.GetComponent<GuiTooltipManager>();
			GuiTooltipPanel prefab = GuiTests.Element<GuiTooltipPanel>("TooltipPanel", null, new Rect(0f, 0f, 200f, 50f));
			prefab.FeaturesTable = GuiTests.Element<AgeTransform>("Features", prefab.transform, new Rect(0f, 0f, 200f, 50f));
			tooltips.GuiTooltipPanelPrefab = prefab.gameObject;

			GameObject scene = new GameObject("Gui");
			scene.AddComponent<AgeManager>();
			AgeTransform screen = GuiTests.Element<AgeTransform>("Screen", scene.transform, new Rect(0f, 0f, Screen.width, Screen.height));
			scene.AddComponent<GuiTooltipController>().TooltipRoot = GuiTests.Element<AgeTransform>("Tooltips", screen.transform, new Rect(0f, 0f, Screen.width, Screen.height));
			AgeTooltip tooltip = GuiTests.Element<AgeTooltip>("Icon", screen.transform, new Rect(100f, 100f, 50f, 50f));
			tooltip.Class = "Simple";
			tooltip.Content = "%Notification_CrystalAttacked";
			GuiTests.LoadScene(root.GetComponent<GuiManager>(), scene);
			Host.RunFrames(5);
			GuiTooltipPanel panel;
			Assert.True(tooltips.TryGetGuiTooltipByClass("Simple", out panel));
			Assert.False(panel.IsVisible);

			Host.MousePosition = new Vector3(120f, Screen.height - 120f, 0f);
			Host.RunFrames(15);
			Assert.True(panel.IsVisible);
			Assert.Equal(130f, panel.GetComponent<AgeTransform>().X);

			Host.MousePosition = new Vector3(500f, Screen.height - 500f, 0f);
			Host.RunFrames(5);
			Assert.False(panel.IsVisible);
		}

		[Fact]
		public void ANotificationPushedToTheNotificationServiceIsShownAndRemovedWhenItExpiresOrIsClicked()
		{
			AgeManager.AutoInit = true;
			GameObject root = GuiTests.Boot(typeof(GuiManager));
			GameObject scene = new GameObject("Gui");
			scene.AddComponent<AgeManager>();
			AgeTransform screen = GuiTests.Element<AgeTransform>("Screen", scene.transform, new Rect(0f, 0f, Screen.width, Screen.height));
			AgeTransform panelTransform = GuiTests.Element<AgeTransform>("Notifications", screen.transform, new Rect(0f, 0f, 400f, 100f));
			panelTransform.Visible = false;
			NotificationPanel panel = panelTransform.gameObject.AddComponent<NotificationPanel>();
			AgeTransform area = GuiTests.Element<AgeTransform>("Area", panelTransform.transform, new Rect(0f, 0f, 400f, 50f));
			area.gameObject.AddComponent<AgeModifierAlpha>().Duration = 0.1f;
			AgeControlButton button = area.gameObject.AddComponent<AgeControlButton>();
			button.OnActivateObject = panel.gameObject;
			button.OnActivateMethod = "OnNotifClick";
			AgePrimitiveLabel label = GuiTests.Element<AgePrimitiveLabel>("Message", area.transform, new Rect(0f, 0f, 400f, 50f));
			label.Font = new GameObject("Font").AddComponent<AgeFont>();
			ViewScene.Set(panel, "notificationArea", area);
			ViewScene.Set(panel, "messageLabel", label);
			ViewScene.Set(panel, "backgroundColor", GuiTests.Element<AgeTransform>("Background", panelTransform.transform, new Rect(0f, 0f, 400f, 50f)));
			ViewScene.Set(panel, "minDisplayDuration", 0.5f);
			ViewScene.Set(panel, "maxDisplayDuration", 1f);
			GuiTests.LoadScene(root.GetComponent<GuiManager>(), scene);
			panel.Show();
			Host.RunFrames(3);

			int clicks = 0;
			panel.EnqueueNotification("First", NotificationType.Message, () => clicks++);
			Host.RunFrames(20);
			Assert.Equal("First", label.Text);
			Assert.True(area.Visible);

			// A click reaches the shown notification's handler.
			Host.MousePosition = new Vector3(200f, Screen.height - 25f, 0f);
			Host.RunFrame();
			Host.SetMouseButton(0, true);
			Host.RunFrame();
			Host.SetMouseButton(0, false);
			Host.RunFrame();
			Assert.Equal(1, clicks);

			// Once it expires with nothing queued after it, it is taken off.
			Host.RunFrames(45);
			Assert.Equal(string.Empty, label.Text);
			Assert.False(area.Visible);
		}
	}
}
