/*
 * A static view that, once loaded, subscribes to session changes and tracks a newly created
 * session. While no session is tracked, it draws an immediate-mode Launch button that asks the
 * runtime state machine to enter the game state.
 */
using System;
using System.Collections;
using Cyrotor;
using Cyrotor.Unity.Event;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Localization;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.Session;
using Cyrotor.Unity.View;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Sound;
using UnityEngine;

public class View : Cyrotor.Unity.View.View
{
	[Service]
	private IRuntimeService RuntimeService { get; set; }

	[Service]
	private ISessionService SessionService { get; set; }

	// MainScene (SinglePlayer + LAN + PBM)
	private Cyrotor.Unity.Session.Session session;

	public View()
	{
		base.Static = true;
	}

	protected override System.Collections.IEnumerator Load()
	{
		yield return base.Load();

		RuntimeService = Services.GetService<IRuntimeService>();
		SessionService = Services.GetService<ISessionService>();

		// Without a session service, the button stays visible for the whole life of the view.
		if (SessionService != null)
		{
			SessionService.SessionChange += SessionService_SessionChange;
		}
	}

	protected virtual void OnGUI()
	{
		if (session == null)
		{
			if (GUILayout.Button("Launch"))
			{
                if (RuntimeService != null)
                {
                    RuntimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_Game), new object[] { });
				}
			}
		}
	}

	private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
	{
		switch (e.Action)
		{
			case SessionChangeAction.Created:
				session = e.Session;
				break;

			// Joining another session or destroying one both clear the field, so the Launch button
			// reappears.
			case SessionChangeAction.Joined:
			case SessionChangeAction.Destructed:
				session = null;
				break;
		}
	}
}
