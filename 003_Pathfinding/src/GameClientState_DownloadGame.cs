/*
 * State for a non-hosting client that asks the server to send the game.
 */
using Cyrotor.Unity.Messaging;
using Cyrotor.Unity.Simulation;

public class GameClientState_DownloadGame : GameClientState
{
    // Methods
    public GameClientState_DownloadGame(GameClient gameClient)
        : base(gameClient)
    {
    }

    public override void Begin(params object[] parameters)
    {
        base.Begin(parameters);
        Cyrotor.Diagnostics.Log("GameClientState_DownloadGame.");
        // Sent after base.Begin, so the server receives the state report before this request.
        Message message = new GameClientDownloadGameMessage();
        this.GameClient.SendMessageToServer(ref message);
    }
}
