/*
 * Final setup once the game exists: registers the local player controller with the game, makes it
 * the active one and restarts ticket numbering.
 */
using Cyrotor;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Game.Orders;
using Cyrotor.Unity.Math;
using Cyrotor.Unity.Steam;
using Cyrotor.Unity.Simulation;

public class GameClientState_GameLaunchedAndReady : GameClientState
{
    // Methods
    public GameClientState_GameLaunchedAndReady(GameClient gameClient)
        : base(gameClient)
    {
    }

    public override void Begin(params object[] parameters)
    {
        base.Begin(parameters);
        Cyrotor.Diagnostics.Log("GameClientState_GameLaunchedAndReady.");

        // The id is fixed at 1, which the D2 format turns into "player#01".
        int myPlayerid = 1;

        PlayerController playerController = new PlayerController(this.GameClient)
        {
            PlayerID = string.Format("player#{0:D2}", myPlayerid)
        };

        // Game must be non-null here; LaunchGame posts this state only after a game was created or
        // already existed.
        IPlayerControllerRepositoryService playerControllerRepositoryService = this.GameClient.Game.GetService<IPlayerControllerRepositoryService>();
        if (playerControllerRepositoryService != null)
        {
            playerControllerRepositoryService.Register(playerController);
            playerControllerRepositoryService.ActivePlayerController = playerController;
        }

        // Reset the ticketing system.
        Ticket.ResetCounter(0L);
    }
}
