/*
 * Passing state that, once connected, routes the client straight onward.
 */
using Cyrotor.Unity.Simulation;

public class GameClientState_ConnectedToServer : GameClientState
{
    // Methods
    public GameClientState_ConnectedToServer(GameClient gameClient)
        : base(gameClient)
    {
    }

    public override void Begin(params object[] parameters)
    {
        base.Begin(parameters);
        Cyrotor.Diagnostics.Log("GameClientState_ConnectedToServer.");
        // A hosting client launches the game locally; any other client first asks the server to
        // download it.
        if (this.GameClient.Session.IsHosting)
        {
            this.GameClient.PostStateChange(typeof(GameClientState_LaunchGame));
        }
        else
        {
            this.GameClient.PostStateChange(typeof(GameClientState_DownloadGame));
        }
    }
}
