/*
 * The server's first state. It subscribes to the game service's creation events, asks the service
 * to create the game, and moves the server to GameLaunchedAndReady when creation finishes with a
 * game. Cancellation, an exception, or finishing without a game each throw instead. End
 * unsubscribes the handlers.
 */
using System;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;

public class GameServerState_LaunchGame : GameServerState
{
	IGameService gameService;

	#region Constructors and Destructors

	public GameServerState_LaunchGame(GameServer gameServer) : base(gameServer)
	{
		// Empty
	}

	#endregion

	#region FiniteState

	public override void Begin(params object[] parameters)
	{
		base.Begin(parameters);
		Diagnostics.Log("GameServerState_LaunchGame.");

		// The service is stored so End can detach from the same instance. Handlers are attached
		// before CreateGame so that a completion raised during the call still reaches them.
		this.gameService = Services.GetService<IGameService>();
		this.gameService.CreateGameComplete += GameService_CreateGameComplete;
		this.gameService.CreateGameProgressChange += GameService_CreateGameProgressChange;	
		this.gameService.CreateGame();
	}

	public override void End(bool abort)
	{
		base.End(abort);
		this.gameService.CreateGameComplete -= GameService_CreateGameComplete;
		this.gameService.CreateGameProgressChange -= GameService_CreateGameProgressChange;
	}

	#endregion

	#region Events

	/// <summary>
	/// Checks run in a fixed order: cancellation first, then the exception, then the game. Only a
	/// non-null game leads to the state change.
	/// </summary>
	private void GameService_CreateGameComplete(object sender, Cyrotor.Unity.Game.CreateGameCompleteEventArgs e)
	{
		if (e.Cancelled)
		{
			throw new NotImplementedException("The game creation process was canceled.");
		}

		if (e.Exception != null)
		{
			throw new NotImplementedException("The game creation process has failed: " + e.Exception.ToString());
		}

		if (e.Game != null)
		{
			this.GameServer.PostStateChange(typeof(GameServerState_GameLaunchedAndReady));
			return;
		}

		// Shouldn't have happened.
		throw new NotImplementedException("The game creation process has failed unexpectedly.");
	}

	/// <summary>
	/// Progress events are received but ignored.
	/// </summary>
	private void GameService_CreateGameProgressChange(object sender, Cyrotor.Unity.Game.CreateGameProgressChangeEventArgs e)
	{
	}

	#endregion
}
