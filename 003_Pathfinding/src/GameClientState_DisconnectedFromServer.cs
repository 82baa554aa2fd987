/*
 * Idle state that only reports itself to the server through the base Begin.
 */
using Cyrotor.Unity.Simulation;

public class GameClientState_DisconnectedFromServer : GameClientState
{
    // Constructor, destructor
    public GameClientState_DisconnectedFromServer(GameClient gameClient)
        : base(gameClient)
    {
    }
}
