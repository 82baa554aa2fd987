/*
 * A panel kept as the single current screen. Showing it hides whichever screen is visible, with an
 * animated hide, then records itself in the static CurrentScreen before running the base show.
 */
using System.Collections;
using UnityEngine;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Input;
using EconomyDataType = Cyrotor.Unity.Economy.EconomyDataType;
using Path = Cyrotor.Unity.Framework.Path;
using WorldPosition = Cyrotor.Unity.Game.WorldPosition;
using WorldPositionningService = Cyrotor.Unity.Game.WorldPositionningService;
using EconomyPanelDescriptor = Cyrotor.Unity.Gui.Descriptors.EconomyPanelDescriptor;
using EconomyElement = Cyrotor.Unity.Gui.Descriptors.EconomyElement;
using Diagnostics = Cyrotor.Diagnostics;

namespace Cyrotor.Unity.Gui
{
	[Diagnostics.TagAttribute("Gui")]
	public class GuiScreen : GuiPanel
	{
		public static GuiScreen CurrentScreen;

		protected override IEnumerator OnHide(bool instant)
		{
			yield return base.OnHide(instant);
		}

		protected override IEnumerator OnShow(params object[] parameters)
		{
			// A previous screen that is still showing but not yet visible is left alone here.
			if (CurrentScreen != null && CurrentScreen.IsVisible)
				CurrentScreen.Hide(false);

			CurrentScreen = this;

			yield return base.OnShow(parameters);
		}
	}
}
