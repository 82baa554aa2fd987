/*
 * Session finite states. The base state keeps its Session and listens to the session's change
 * event until the session closes. The opened states form a chain: Opened sets the lobby player
 * count to 4 and moves to OpenedAndReady, which moves to OpenedAndCounting, which moves to
 * OpenedAndLaunching. That last state launches the game server when hosting and the game client in
 * every case. Opening and ClientConnecting only log; the connected and disconnected states add
 * nothing.
 */
using System;
using Cyrotor;
using Cyrotor.Unity.Session;

public class SessionState : Cyrotor.Unity.Framework.FiniteState
{
	#region Constructors
	public SessionState(Session session)
	{
		Diagnostics.Assert(session != null);

		this.Session = session;
		// Subscribes in the constructor, so each state instance listens as soon as it exists. The
		// handler removes itself when the session closes.
		this.Session.SessionChange += new EventHandler<Cyrotor.Unity.Session.SessionChangeEventArgs>(this.Session_SessionChange);
	}
	protected virtual void Session_SessionChange(object sender, SessionChangeEventArgs e)
	{
		switch (e.Action)
		{
			case SessionChangeAction.Close:
				{
					Diagnostics.Assert(e.Session == this.Session);
					// A new delegate over the same target and method compares equal to the
					// original, so this removes the handler added in the constructor.
					this.Session.SessionChange -= new EventHandler<Cyrotor.Unity.Session.SessionChangeEventArgs>(this.Session_SessionChange);
					break;
				}
		}
	}

	~SessionState()
	{
		UnityEngine.Debug.Log("Session state '" + this.GetType().ToString() + "' has been deleted.");
		this.Session = null;
	}
	#endregion


	#region Properties

	protected Session Session { get; private set; }

	#endregion
}

#region Session state

public class SessionState_ClientConnected : SessionState
{
	public SessionState_ClientConnected(Session session) : base(session)
	{
		// Empty
	}
}

public class SessionState_ClientConnecting : SessionState
{
	// Constructors and Destructors
	public SessionState_ClientConnecting(Session session)
		: base(session)
	{
	}

	// Methods
	public override void Begin(params object[] parameters)
	{
		base.Begin(parameters);
		Diagnostics.Log("Connecting...");
	}
}

public class SessionState_ClientDisconnected : SessionState
{
	public SessionState_ClientDisconnected(Session session) : base(session)
	{
		// Empty
	}
}

public class SessionState_Opened : SessionState
{
	// Fields
	Cyrotor.Unity.Game.IGameService gameService;

	// Constructors and Destructors
	public SessionState_Opened(Session session) : base(session)
	{
	}

	// Methods
	public override void Begin(params object[] parameters)
	{
		base.Begin(parameters);

		// After the log line, the lobby's "#players" entry is set to 4.
		Diagnostics.Log("The session has been opened.");

		// Adjust the number of player.
		this.Session.SetLobbyData("#players", 4);
	}

	/// <summary>
	/// Does not call base.Run, and posts the move to OpenedAndReady every time it runs.
	/// </summary>
	public override void Run()
	{
		this.Session.PostStateChange(typeof(SessionState_OpenedAndReady));
	}
}

public class SessionState_OpenedAndCounting : SessionState
{
	public SessionState_OpenedAndCounting(Session session)
		: base(session)
	{
	}

	public override void Begin(params object[] parameters)
	{
		base.Begin(parameters);
	}

	/// <summary>
	/// Posts the move to OpenedAndLaunching on every run, without calling base.Run.
	/// </summary>
	public override void Run()
	{
		this.Session.PostStateChange(typeof(SessionState_OpenedAndLaunching));
	}
}

public class SessionState_OpenedAndLaunching : SessionState
{
	private Cyrotor.Coroutine coroutine;

	public SessionState_OpenedAndLaunching(Session session)
		: base(session)
	{
	}

	public override void Begin(params object[] parameters)
	{
		base.Begin(parameters);

		// A host launches the server before the client, reaching both through the session cast to
		// the launcher interfaces. A non-host only launches the client.
		if (this.Session.IsHosting)
		{
			((IGameServerLauncher)this.Session).Launch();
		}

		((IGameClientLauncher)this.Session).Launch();
	}
}

public class SessionState_OpenedAndReady : SessionState
{
	public SessionState_OpenedAndReady(Session session)
		: base(session)
	{
	}

	public override void Begin(params object[] parameters)
	{
		base.Begin(parameters);
	}

	/// <summary>
	/// Posts the move to OpenedAndCounting on every run.
	/// </summary>
	public override void Run()
	{
		this.Session.PostStateChange(typeof(SessionState_OpenedAndCounting));
	}
}

public class SessionState_Opening : SessionState
{
	public SessionState_Opening(Session session)
		: base(session)
	{
	}

	public override void Begin(params object[] parameters)
	{
		base.Begin(parameters);
		Diagnostics.Log("The session is being opened...");
	}
}
#endregion
