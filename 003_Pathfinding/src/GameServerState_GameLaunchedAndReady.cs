/*
 * Server state entered once the game exists. On entry it registers a player controller with ID
 * "server" if the game offers a controller repository. On each run it checks whether every
 * connected client has reached the matching client state.
 */
using Cyrotor;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Messaging;

public class GameServerState_GameLaunchedAndReady : GameServerState
{
	public GameServerState_GameLaunchedAndReady(GameServer gameServer) : base(gameServer)
	{
		// Empty
	}

	public override void Begin(params object[] parameters)
	{
		base.Begin(parameters);
		Diagnostics.Log("GameServerState_GameLaunchedAndReady.");

		// Controllers.
		IPlayerControllerRepositoryService playerControllerRepository = this.GameServer.Game.GetService<IPlayerControllerRepositoryService>();

		// If the game has no controller repository service, no server controller is registered.
		if (playerControllerRepository != null)
		{
			PlayerController playerController = new PlayerController(this.GameServer)
			{
				PlayerID = "server"
			};
			playerControllerRepository.Register(playerController);
		}
	}

	public override void Run()
	{
		base.Run();

		if (this.VerifyGameClientStateSynchronization<GameClientState_GameLaunchedAndReady>())
		{
		}
	}
}
