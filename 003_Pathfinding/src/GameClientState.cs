/*
 * Base for client states: on Begin, each one reports its own type name to the server, so the
 * server can follow which state the client is in.
 */
using Cyrotor.Unity.Messaging;
using Cyrotor.Unity.Simulation;

public class GameClientState : GameState
{
    // Methods
    public GameClientState(GameClient gameClient)
    {
        Cyrotor.Diagnostics.Assert(gameClient != null);
        this.GameClient = gameClient;
    }

    // Properties
    protected GameClient GameClient { get; private set; }

    // Methods
    public override void Begin(params object[] parameters)
    {
        base.Begin(parameters);
        // Subclasses call this Begin before doing their own work, so the state report goes out
        // ahead of any message they send.
        Message message = new GameClientStateMessage(this.GetType());
        this.GameClient.SendMessageToServer(ref message);
    }
}

/// <summary>
/// Generic form constrained to its own subclass; its Run only defers to the base.
/// </summary>
public class GameClientState<T> : GameClientState where T : GameClientState<T>
{
    // Constructor, destructor
    public GameClientState(GameClient gameClient) :
        base(gameClient)
    {
    }

    public override void Run()
    {
        base.Run();
    }
}
