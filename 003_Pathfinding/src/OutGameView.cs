/*
 * Shows the GUI screen named by mainMenuScreenName when this static view gains focus and hides it
 * when it loses focus. Time.timeScale is reset to 1 on every focus change, in either direction,
 * even without a GUI service.
 */
using UnityEngine;
using Cyrotor;
using Cyrotor.Unity.Event;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Localization;
using Cyrotor.Unity.Session;
using Cyrotor.Unity.View;

public class OutGameView:View
{
	[SerializeField]
	private string mainMenuScreenName;
	
    public OutGameView()
    {
        base.Static = true;
    }
	
    public override void Focus(bool focused)
	{
		base.Focus(focused);
		
		IGuiService guiService = Services.GetService<IGuiService>();
		
		if(guiService!=null)
        {
			if(focused)
			{
				guiService.Show(this.mainMenuScreenName);
			}
			else
			{
				guiService.Hide(this.mainMenuScreenName);
			}
        }

        // Restore time scale
        Time.timeScale = 1;
    }
}
