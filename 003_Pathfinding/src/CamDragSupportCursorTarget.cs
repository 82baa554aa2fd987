using UnityEngine;
using Cyrotor.Unity.Framework;

// On cursor down, triggers an inGameClickDownEvent while the regular cursorEvents scripties are not triggered
public class CamDragSupportCursorTarget : CursorTarget
{	
	protected override void OnCursorDown(Cyrotor.Unity.View.MouseButton mouseButton)
	{
		base.OnCursorDown(mouseButton);
		
		IGameEventService gameEventService = Services.GetService<IGameEventService>();
		// Sent in addition to the base cursor handling, which runs first.
		gameEventService.TriggerInGameClickDownEvent(mouseButton);
	}
}
