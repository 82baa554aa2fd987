using Cyrotor;
using Cyrotor.Unity.Session;

/// <summary>
/// The game's session: its states walk it from opening to launching, which starts the game's
/// server (when hosting) and client; both are updated with the session and disposed with it.
/// </summary>
public class Session : Cyrotor.Unity.Session.Session, IGameServerLauncher, IGameClientLauncher
{
	#region Constructors

	public Session()
	{
		this.FiniteStateMachine.RegisterState(new SessionState_Opening(this));
		this.FiniteStateMachine.RegisterState(new SessionState_Opened(this));
		this.FiniteStateMachine.RegisterState(new SessionState_OpenedAndReady(this));
		this.FiniteStateMachine.RegisterState(new SessionState_OpenedAndCounting(this));
		this.FiniteStateMachine.RegisterState(new SessionState_OpenedAndLaunching(this));
	}

	#endregion

	#region Properties

	public IGameClient GameClient { get; private set; }

	public IGameServer GameServer { get; private set; }

	#endregion

	#region Methods

	void IGameServerLauncher.Launch()
	{
		Diagnostics.Log("Launching the game server...");
		this.GameServer = new GameServer(this);
	}

	void IGameClientLauncher.Launch()
	{
		Diagnostics.Log("Launching the game client...");
		this.GameClient = new GameClient(this);
	}

	/// <summary>
	/// The session's states first, then the server, then the client.
	/// </summary>
	public override void Update()
	{
		base.Update();

		if (this.GameServer != null)
		{
			this.GameServer.Update();
		}

		if (this.GameClient != null)
		{
			this.GameClient.Update();
		}
	}

	/// <summary>
	/// The interfaces are disposed after the base has told ExitSession, on which they let go of
	/// the session.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);

		if (disposing)
		{
			if (this.GameClient != null)
			{
				this.GameClient.Dispose();
				this.GameClient = null;
			}

			if (this.GameServer != null)
			{
				this.GameServer.Dispose();
				this.GameServer = null;
			}
		}
	}

	protected override void OnSessionChange(SessionChangeEventArgs e)
	{
		base.OnSessionChange(e);

		switch (e.Action)
		{
			case SessionChangeAction.Opening:
				this.PostStateChange(typeof(SessionState_Opening));
				break;

			case SessionChangeAction.Opened:
				this.PostStateChange(typeof(SessionState_Opened));
				break;
		}
	}

	#endregion
}
