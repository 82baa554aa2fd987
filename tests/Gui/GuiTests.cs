/*
 * Tests of the gui layer driven frame by frame: each test first builds a scene with ViewScene.Boot
 * or DungeonScene.Create, then reaches panels through SingletonManager and services through
 * Services. It then feeds show and hide requests, mouse positions and clicks, and checks
 * visibility, label lines and tooltip placement after a set number of frames. The singleton and
 * service lookups only return the booted scene's objects, so the boot call has to come first in
 * every test.
 */
using System.Collections.Generic;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class GuiTests
	{
		[Fact]
		public void GuiManagersOperationQueueShowsOnePanelAfterAnotherInOrder()
		{
			ViewScene.Boot();
			IGuiService gui = Services.GetService<IGuiService>();
			CreditsPanel first = SingletonManager.Get<CreditsPanel>();
			OptionsPanel second = SingletonManager.Get<OptionsPanel>();

			// All three requests are made before any frame runs. The expected states show that
			// they take effect one step at a time, in the order they were made.
			gui.Show("CreditsPanel");
			gui.Show("OptionsPanel");
			gui.Hide("CreditsPanel");
			List<string> states = new List<string>();
			for (int frame = 0; frame < 10; frame++)
			{
				// The trailing space in "First " keeps both names apart in "First Second".
				string state = (first.IsVisible ? "First " : string.Empty) + (second.IsVisible ? "Second" : string.Empty);
				// Only changes are recorded, so the list holds each distinct state once, however
				// many frames it lasts.
				if (states.Count == 0 || states[states.Count - 1] != state)
				{
					states.Add(state);
				}
				Host.RunFrame();
			}

			// Traced: nothing is shown before the first frame, then Credits, then Options
			// alongside it, then Credits goes and Options remains.
			Assert.Equal(new[] { string.Empty, "First ", "First Second", "Second" }, states);
			// The panels' own flags must agree with their AgeTransform components.
			Assert.True(second.GetComponent<AgeTransform>().Visible);
			Assert.False(first.GetComponent<AgeTransform>().Visible);
		}

		[Fact]
		public void ALabelWhoseTextIsAKeyShowsTheLocalizedTextOfTheCurrentLanguageAndAnUnknownKeyShowsTheKey()
		{
			ViewScene.Boot();
			// The expected English sentence below relies on this language being current.
			Assert.Equal("english", ((Cyrotor.Unity.Localization.LocalizationManager)Services.GetService<Cyrotor.Unity.Localization.ILocalizationService>()).CurrentLanguage);
			AgePrimitiveLabel label = GuiScene.Field<AgePrimitiveLabel>(SingletonManager.Get<DialogPanel>(), "textLabel");
			// The width is large enough that the sentence fits on a single line, so TextLines has
			// one element.
			label.AgeTransform.Width = 1000f;

			label.Text = "%Notification_CrystalAttacked";
			Assert.Equal(new[] { "The crystal is under attack!" }, label.TextLines);
			label.Text = "%NoSuchKey";
			// An unknown key is shown as given, percent sign included.
			Assert.Equal(new[] { "%NoSuchKey" }, label.TextLines);
		}

		[Fact]
		public void ATooltipAppearsOverAControlThatHasOneEvenDisabledWhichTakesNoClickAndGoesWhenTheMouseLeaves()
		{
			// The main menu's continue button, disabled with no save.
			ViewScene.Boot();
			GuiTooltipManager tooltips = (GuiTooltipManager)Services.GetService<IGuiTooltipService>();
			AgeControlButton button = GuiScene.Field<AgeControlButton>(SingletonManager.Get<MainMenuPanel>(), "continueButton");
			// The button must be disabled here, so the test shows that a tooltip still appears
			// over a disabled control.
			Assert.False(button.AgeTransform.Enable);
			GuiTooltipPanel panel;
			Assert.True(tooltips.TryGetGuiTooltipByClass(tooltips.DefaultClass, out panel));
			Assert.False(panel.IsVisible);

			Rect position;
			button.AgeTransform.ComputeGlobalPosition(out position);
			// The gui rect's y is measured from the top while the mouse's is measured from the
			// bottom. For example, position.y 100 on a 720 pixel screen gives 615, which is 5
			// pixels below the top edge and 5 to the right of the left edge.
			Host.MousePosition = new Vector3(position.x + 5f, Screen.height - position.y - 5f, 0f);
			Host.RunFrames(15);
			Assert.True(panel.IsVisible);
			// The panel sits at the button's left edge plus 15, which is 10 to the right of the
			// mouse.
			Assert.Equal(position.x + 15f, panel.GetComponent<AgeTransform>().X);
			MenuScene.Click(SingletonManager.Get<MainMenuPanel>(), "OnContinueButtonClick");
			// The click reaches nothing: the menu stays up and no saved game is flagged for
			// loading.
			Assert.True(SingletonManager.Get<MainMenuPanel>().IsVisible);
			Assert.False(Dungeon.LoadSavedGame);

			Host.MousePosition = new Vector3(640f, 360f, 0f);
			Host.RunFrames(5);
			Assert.False(panel.IsVisible);
		}

		[Fact]
		public void ATooltipAppearsOverTheGameMenuThatPausesTheGame()
		{
			DungeonScene.Create(1);
			SingletonManager.Get<TutorialPanel>().Hide(true);
			GameMenuPanel menu = SingletonManager.Get<GameMenuPanel>();
			menu.Show();
			Host.RunFrames(3);
			// A zero timeScale confirms the game is paused. The tooltip below still appears within
			// the same 15 frames.
			Assert.Equal(0f, Time.timeScale);
			GuiTooltipManager tooltips = (GuiTooltipManager)Services.GetService<IGuiTooltipService>();
			GuiTooltipPanel panel;
			Assert.True(tooltips.TryGetGuiTooltipByClass(tooltips.DefaultClass, out panel));

			Rect position;
			GuiScene.Field<AgeControlButton>(menu, "saveQuitButton").AgeTransform.ComputeGlobalPosition(out position);
			Host.MousePosition = new Vector3(position.x + 5f, Screen.height - position.y - 5f, 0f);
			Host.RunFrames(15);
			Assert.True(panel.IsVisible);
		}

		[Fact]
		public void ANotificationPushedToTheNotificationServiceIsShownAndRemovedWhenItExpiresOrIsClicked()
		{
			DungeonScene.Create(1);
			NotificationPanel panel = SingletonManager.Get<NotificationPanel>();
			AgePrimitiveLabel label = GuiScene.Field<AgePrimitiveLabel>(panel, "messageLabel");
			AgeTransform area = GuiScene.Field<AgeTransform>(panel, "notificationArea");
			// The same 120 frame span is used below to let a shown notification expire.
			Host.RunFrames(120);

			int clicks = 0;
			// The callback only counts clicks, so the assertion after the click shows it ran
			// exactly once.
			panel.EnqueueNotification("First", NotificationType.Message, () => clicks++);
			Host.RunFrames(20);
			Assert.Equal("First", label.Text);
			Assert.True(area.Visible);

			// A click reaches the shown notification's handler.
			MenuScene.Click(panel, "OnNotifClick");
			Assert.Equal(1, clicks);

			// Once it expires with nothing queued after it, it is taken off.
			Host.RunFrames(120);
			// Both the text and the area are cleared.
			Assert.Equal(string.Empty, label.Text);
			Assert.False(area.Visible);
		}
	}
}
