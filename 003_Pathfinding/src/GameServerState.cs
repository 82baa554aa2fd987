/*
 * Base for the server's finite states. It gives each state its GameServer and a check that every
 * client connected to the server reports the same client state type. The generic subclass only
 * adds a Run method that calls the base.
 */
using Cyrotor;

public class GameServerState : GameState
{
	#region Constructors and Destructors

	public GameServerState(GameServer gameServer)
	{
		Diagnostics.Assert(gameServer != null);
		this.GameServer = gameServer;
	}

	#endregion

	#region Properties

	protected GameServer GameServer { get; private set; }

	#endregion

	#region Methods

	/// <summary>
	/// Skips connections in any state other than ConnectedToServer. Each remaining connection must
	/// report T's assembly-qualified name. Returns true when there are no such connections at all.
	/// </summary>
	protected bool VerifyGameClientStateSynchronization<T>() where T : GameClientState
	{
		string assemblyQualifiedName = typeof(T).AssemblyQualifiedName;
		
		foreach (GameClientConnection gameClientConnection in this.GameServer.GameClientConnections.Values)
		{
			GameClientConnectionState connectionState = gameClientConnection.GameClientConnectionState;
			switch (connectionState)
			{
				case GameClientConnectionState.ConnectedToServer:
					break;

				default:
					continue;
			}

			if (gameClientConnection.GameClientState != assemblyQualifiedName)
			{
				return false;
			}
		}

		return true;
	}

	#endregion
}

/// <summary>
/// The self-referencing constraint ties T to the subclass that derives from this type.
/// </summary>
public class GameServerState<T> : GameServerState where T : GameServerState<T>
{
	#region Constructors and Destructors

	public GameServerState(GameServer gameServer)
		: base(gameServer)
	{
		// Empty
	}

	#endregion

	#region Methods

	public override void Run()
	{
		base.Run();
	}

	#endregion
}
