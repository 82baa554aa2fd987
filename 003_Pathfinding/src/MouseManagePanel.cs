/*
 * Swaps the mouse cursor with the level-up toggle: if the toggle is on after a click, the
 * configured texture becomes the cursor, and if it is off the default cursor comes back.
 */
using UnityEngine;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Localization;

public class MouseManagePanel : SingletonGuiPanel
{
	[SerializeField]
	private AgeControlToggle moduleLevelUpToggle;

	[SerializeField]
	private Texture2D moduleLevelUpToggleCursorTexture;
	
	private void OnModuleLevelUpButtonClick()
	{
		IGuiService guiService = Cyrotor.Unity.Framework.Services.GetService<IGuiService>();

		if (moduleLevelUpToggle.State == true)
			guiService.ChangeCursor(moduleLevelUpToggleCursorTexture, CursorMode.Auto);
		else
			guiService.ChangeCursorToDefault();
	}
}
