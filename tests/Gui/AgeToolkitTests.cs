/*
 * Builds GUI hierarchies by hand from AgeTransform objects and drives them frame by frame through
 * Host. One test plays a panel's alpha, position and scale modifiers forward and back. The other
 * operates a toggle, a slider, a drop list with a popup row, and a scroll view with a ten-row
 * table, each by mouse presses. Element creates each object, and Press converts top-left
 * coordinates to Unity's bottom-left mouse position, spreading press, drag and release over
 * frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class AgeToolkitTests
	{
		/// <summary>
		/// Creates a GameObject under parent with an AgeTransform first, then the given components,
		/// sets its rectangle and returns the component of type T, which must be among those added.
		/// </summary>
		private static T Element<T>(string name, Transform parent, Rect position, params Type[] components) where T : Component
		{
			GameObject gameObject = new GameObject(name);
			gameObject.transform.parent = parent;
			gameObject.AddComponent<AgeTransform>();
			foreach (Type component in components)
			{
				gameObject.AddComponent(component);
			}

			gameObject.GetComponent<AgeTransform>().Position = position;
			return gameObject.GetComponent<T>();
		}

		/// <summary>
		/// Moves the mouse to a point given from the top left of the screen and presses, moves by
		/// drag and releases there, one frame each.
		/// </summary>
		private static void Press(float x, float y, float dragX = 0f, float dragY = 0f)
		{
			// Mouse y counts from the screen's bottom, so y is flipped against Screen.height, and
			// a downward drag subtracts from it.
			Host.MousePosition = new Vector3(x, Screen.height - y, 0f);
			Host.RunFrame();
			Host.SetMouseButton(0, true);
			Host.RunFrame();
			Host.MousePosition = new Vector3(x + dragX, Screen.height - y - dragY, 0f);
			Host.RunFrame();
			Host.SetMouseButton(0, false);
			Host.RunFrame();
		}

		[Fact]
		public void APanelShownAndHiddenRunsItsModifiersOverFramesAndEndsVisibleOrHidden()
		{
			Host.Reset();
			// The panel's final rectangle is (0, 50, 200, 100), and each of its modifiers gets
			// half a second.
			AgeTransform panel = AgeToolkitTests.Element<AgeTransform>("Panel", null, new Rect(0f, 50f, 200f, 100f), typeof(AgeModifierAlpha), typeof(AgeModifierPosition), typeof(AgeModifierScale));
			AgeModifierPosition slide = panel.GetComponent<AgeModifierPosition>();
			slide.AnimateX = true;
			// The slide starts 200 px left of the final x of 0.
			slide.StartX = -200f;
			foreach (AgeModifier modifier in panel.GetComponents<AgeModifier>())
			{
				modifier.Duration = 0.5f;
			}

			// The panel is kept hidden for one frame, as a panel is before it is shown.
			panel.Visible = false;
			Host.RunFrame();

			// As a panel shows: visible first, then its modifiers play forward.
			panel.Visible = true;
			panel.ResetAllModifiers(true, false);
			panel.StartAllModifiers(true, false);
			Host.RunFrame();
			Assert.True(panel.ModifiersRunning);
			// After one frame the panel is partway: alpha is strictly between 0 and 1, and x lies
			// between the start and the end.
			Assert.InRange(panel.Alpha, 0.01f, 0.99f);
			Assert.InRange(panel.X, -199f, -1f);
			for (int frame = 0; frame < 60 && panel.ModifiersRunning; frame++)
			{
				Host.RunFrame();
			}

			Assert.False(panel.ModifiersRunning);
			// Played forward, the modifiers end exactly at the set rectangle, full alpha and scale
			// 1.
			Assert.Equal(new Rect(0f, 50f, 200f, 100f), panel.Position);
			Assert.Equal(1f, panel.Alpha);
			Assert.Equal(1f, panel.UniformScale);

			// As it hides: the modifiers play in reverse, and once they stop it is made invisible.
			panel.StartAllModifiers(false, false);
			int frames = 0;
			for (; frames < 60 && panel.ModifiersRunning; frames++)
			{
				Host.RunFrame();
			}

			panel.Visible = false;
			// The reversed run is expected to take 10 to 20 frames and to end at alpha 0, x -200
			// and scale 0.
			Assert.InRange(frames, 10, 20);
			Assert.Equal(0f, panel.Alpha);
			Assert.Equal(-200f, panel.X);
			Assert.Equal(0f, panel.UniformScale);
		}

		[Fact]
		public void ADropListAScrollViewWithATableOfItemsASliderAndAToggleEachReactToAClickOrDragFedToTheEngineStandInsInput()
		{
			Host.Reset();
			AgeManager.AutoInit = true;
			GameObject gui = new GameObject("Gui");
			gui.AddComponent<AgeManager>();
			// The root covers the whole screen, so the controls' rectangles below are in screen
			// pixels that Press can hit.
			Transform root = AgeToolkitTests.Element<AgeTransform>("Root", gui.transform, new Rect(0f, 0f, Screen.width, Screen.height)).transform;

			AgeControlToggle toggle = AgeToolkitTests.Element<AgeControlToggle>("Toggle", root, new Rect(400f, 100f, 50f, 50f), typeof(AgeControlToggle));

			Transform track = AgeToolkitTests.Element<AgeTransform>("Track", root, new Rect(100f, 100f, 200f, 20f)).transform;
			AgeControlSlider slider = AgeToolkitTests.Element<AgeControlSlider>("Knob", track, new Rect(0f, 0f, 20f, 20f), typeof(AgeControlSlider));
			slider.MaxValue = 100f;

			AgeControlDropList dropList = AgeToolkitTests.Element<AgeControlDropList>("DropList", root, new Rect(100f, 300f, 200f, 30f), typeof(AgeControlDropList));
			// The popup sits inside the drop list and starts disabled; its single row calls the
			// drop list's OnItemClick when switched.
			AgeTransform popup = AgeToolkitTests.Element<AgeTransform>("Popup", dropList.transform, new Rect(0f, 0f, 200f, 0f), typeof(AgeControlPopup));
			popup.TableArrangement = true;
			popup.Enable = false;
			AgeControlToggle row = AgeToolkitTests.Element<AgeControlToggle>("Row", popup.transform, new Rect(0f, 0f, 200f, 30f), typeof(AgeControlToggle));
			row.OnSwitchObject = dropList.gameObject;
			row.OnSwitchMethod = "OnItemClick";

			AgeControlScrollView scrollView = AgeToolkitTests.Element<AgeControlScrollView>("ScrollView", root, new Rect(600f, 100f, 200f, 100f), typeof(AgeControlScrollView));
			AgeTransform viewport = AgeToolkitTests.Element<AgeTransform>("Viewport", scrollView.transform, new Rect(0f, 0f, 200f, 100f));
			viewport.AttachLeft = viewport.AttachRight = viewport.AttachTop = viewport.AttachBottom = true;
			AgeTransform table = AgeToolkitTests.Element<AgeTransform>("Table", viewport.transform, new Rect(0f, 0f, 190f, 0f));
			table.TableArrangement = true;
			// The bar is the scroll view's right 10 px, and dragging its thumb calls the scroll
			// view's OnScrollOffset.
			AgeControlScrollBar bar = AgeToolkitTests.Element<AgeControlScrollBar>("Bar", scrollView.transform, new Rect(190f, 0f, 10f, 100f), typeof(AgeControlScrollBar));
			AgeControlDragArea thumb = AgeToolkitTests.Element<AgeControlDragArea>("Thumb", bar.transform, new Rect(0f, 0f, 10f, 10f), typeof(AgeControlDragArea));
			thumb.OnDragMovedObject = scrollView.gameObject;
			thumb.OnDragMovedMethod = "OnScrollOffset";
			bar.Thumb = thumb.AgeTransform;
			scrollView.Viewport = viewport;
			scrollView.VirtualArea = table;
			scrollView.VerticalScrollBar = bar;
			Transform itemPrefab = AgeToolkitTests.Element<AgeTransform>("ItemPrefab", null, new Rect(0f, 0f, 190f, 30f)).transform;
			Host.RunFrame();

			table.ReserveChildren(10, itemPrefab, "Item");
			List<int> refreshed = new List<int>();
			// Each refreshed row adds its 30 px height to the table, so ten rows make 300 px.
			table.RefreshChildrenIList(new int[10], new AgeTransform.RefreshTableItem<int>((item, data, index) => { refreshed.Add(index); table.Height += item.Height; }));
			scrollView.ResetUp();
			dropList.ItemTable = new[] { "Small", "Large" };
			Host.RunFrame();
			Assert.Equal(10, table.ComputeVisibleChildren());
			Assert.Equal(300f, table.Height);
			Assert.Equal(90f, table.GetChildren()[3].Y);
			// Row 3 sits at 3 × 30 = 90, and the thumb's height is the 100 px bar times 100 / 300,
			// about 33.
			Assert.Equal(33f, thumb.AgeTransform.Height);

			// (425, 125) is the toggle's centre: (400 + 25, 100 + 25).
			AgeToolkitTests.Press(425f, 125f);
			Assert.True(toggle.State);

			// Presses the knob at (110, 110) and drags 50 px right, leaving the knob at x 50 and
			// the value at 30.
			AgeToolkitTests.Press(110f, 110f, 50f);
			Assert.Equal(30f, slider.CurrentValue, 3);
			Assert.Equal(50f, slider.AgeTransform.X, 3);

			// The list opens below itself; its second row picks the second entry and closes it.
			AgeToolkitTests.Press(150f, 315f);
			Assert.True(dropList.MenuActive);
			// The list's bottom is at 300 + 30 = 330, so y 375 lands in its open rows.
			AgeToolkitTests.Press(150f, 375f);
			Assert.Equal(1, dropList.SelectedItem);
			Assert.False(dropList.MenuActive);
			Assert.False(popup.Enable);

			// Dragging the thumb 20 px down scrolls the 300 px table in a 100 px view by 60 px.
			AgeToolkitTests.Press(795f, 105f, 0f, 20f);
			// Table height over view height is 300 / 100 = 3, so the thumb's 20 px moves the table
			// up by 60 px.
			Assert.Equal(-60f, table.Y);
			Assert.Equal(20f, thumb.AgeTransform.Y);
		}
	}
}
