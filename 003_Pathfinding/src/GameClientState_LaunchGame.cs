/*
 * Waits for the game to exist. A non-hosting client creates it through the game service, while a
 * host waits for the game server to create it. Either way, a successful completion event posts
 * GameLaunchedAndReady.
 */
using System;
using Cyrotor;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Sound;
using Cyrotor.Unity.Simulation;

public class GameClientState_LaunchGame : GameClientState
{
    /// <summary>
    /// Kept so End unsubscribes from the same service instance Begin subscribed to.
    /// </summary>
    private IGameService gameService;

    // Methods
    public GameClientState_LaunchGame(GameClient gameClient)
        : base(gameClient)
    {
    }

    public override void Begin(params object[] parameters)
    {
        base.Begin(parameters);
        Diagnostics.Log("GameClientState_LaunchGame");

        this.gameService = Services.GetService<IGameService>();
        // Subscribed before CreateGame is called, so a completion raised during that call is still
        // handled.
        this.gameService.CreateGameComplete += new EventHandler<CreateGameCompleteEventArgs>(this.GameService_CreateGameComplete);
        this.gameService.CreateGameProgressChange += new EventHandler<CreateGameProgressChangeEventArgs>(this.GameService_CreateGameProgressChange);

        if (this.GameClient.Session.IsHosting)
        {
            // GameInterface sets Game when the service reports Created. If creation already
            // happened, the host moves on at once instead of waiting for an event that has already
            // passed.
            if (this.GameClient.Game != null)
            {
                Diagnostics.LogWarning("The game was launched already.");
                this.GameClient.PostStateChange(typeof(GameClientState_GameLaunchedAndReady));
            }
            else
            {
                Diagnostics.Log("Waiting for the game server to launch the game...");
            }
        }
        else
        {
            // Completion arrives through GameService_CreateGameComplete.
            this.gameService.CreateGame();
        }
    }

    public override void End(bool abort)
    {
        base.End(abort);
        // Removing a new delegate with the same method and target detaches the one added in Begin.
        this.gameService.CreateGameComplete -= new EventHandler<CreateGameCompleteEventArgs>(this.GameService_CreateGameComplete);
        this.gameService.CreateGameProgressChange -= new EventHandler<CreateGameProgressChangeEventArgs>(this.GameService_CreateGameProgressChange);
    }

    private void GameService_CreateGameComplete(object sender, CreateGameCompleteEventArgs e)
    {
        // Cancellation, an exception and a missing game each throw; only a created game advances
        // the state.
        if (e.Cancelled)
        {
            throw new NotImplementedException("The game creation process was canceled.");
        }
        else if (e.Exception != null)
        {
            throw new NotImplementedException("The game creation process has failed.");
        }
        else if (e.Game != null)
        {
            this.GameClient.PostStateChange(typeof(GameClientState_GameLaunchedAndReady));
        }
        else
        {
            throw new NotImplementedException("The game creation process has failed unexpectedly.");
        }
    }

    private void GameService_CreateGameProgressChange(object sender, CreateGameProgressChangeEventArgs e)
    {
    }
}
