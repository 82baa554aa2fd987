using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game.Orders;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Messaging;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.Session;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SessionTests
	{
		private class TestOrder : Order
		{
			public TestOrder()
				: base(0)
			{
			}
		}

		/// <summary>
		/// The boot scene at the main menu, logging the code's messages.
		/// </summary>
		private static GameControlManager Boot(List<string> log)
		{
			ViewScene.Boot();
			Cyrotor.Diagnostics.MessageLogged += message => log.Add(message.Message);
			return (GameControlManager)Services.GetService<IGameControlService>();
		}

		/// <summary>
		/// Starts a new game and runs until the server and the client are launched and ready.
		/// </summary>
		private static IPlayerControllerRepositoryService NewGame(List<string> log)
		{
			Boot(log).StartNewGame();
			DungeonScene.RunUntil(() => CurrentSession() != null && CurrentSession().GameServer != null && ((GameServer)CurrentSession().GameServer).CurrentState is GameServerState_GameLaunchedAndReady
				&& ((GameClient)CurrentSession().GameClient).CurrentState is GameClientState_GameLaunchedAndReady);
			return ((Game)Services.GetService<Cyrotor.Unity.Game.IGameService>().Game).GetService<IPlayerControllerRepositoryService>();
		}

		private static Session CurrentSession()
		{
			return (Session)Services.GetService<ISessionService>().Session;
		}

		[Fact]
		public void NewGameRunsFromRuntimeStateOutGameThroughTheSessionServerAndClientToDungeonStartDungeon()
		{
			List<string> log = new List<string>();
			IPlayerControllerRepositoryService repository = NewGame(log);

			Assert.IsType<RuntimeState_Game>(Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState);
			Assert.True(CurrentSession().IsOpened);
			Assert.Equal(SessionMode.Single, CurrentSession().SessionMode);
			Assert.NotNull(SingletonManager.Get<Dungeon>().StartRoom);
			Assert.NotEmpty(Hero.ActiveRecruitedHeroes);
			Assert.Equal(new[] { "player#01", "server" }, repository.Select(controller => controller.PlayerID).OrderBy(id => id));
			Assert.Equal("player#01", repository.ActivePlayerController.PlayerID);
			Assert.Contains("Got response from server.", log);
			string[] steps = { "The session has been created; opening the session in 'Single' mode", "The session has been opened.", "Launching the game server...", "Launching the game client...", "GameServerState_LaunchGame.", "The game has been ignited.", "Loading my game...", "Game has been loaded.", "GameServerState_GameLaunchedAndReady." };
			int index = 0;
			foreach (string step in steps)
			{
				index = log.FindIndex(index, message => message.StartsWith(step, StringComparison.Ordinal));
				Assert.True(index >= 0, step);
			}
		}

		[Fact]
		public void AnOrderPostedThroughPlayerControllerIsProcessedByTheServerAndRaisesItsTicketOnTheClient()
		{
			PlayerController playerController = NewGame(new List<string>()).ActivePlayerController;
			TicketRaisedEventArgs raised = null;
			Ticket ticket;
			playerController.PostOrder(new TestOrder(), out ticket, (sender, e) => raised = e);
			Assert.False(ticket.Raised);

			DungeonScene.RunUntil(() => ticket.Raised, 10);

			Assert.Same(ticket.Order, raised.Order);
			Assert.Equal(PostOrderResponse.Processed, raised.Result);
		}

		[Fact]
		public void LeavingTheGameReleasesTheSessionAndReturnsTheRuntimeToRuntimeStateOutGame()
		{
			NewGame(new List<string>());
			List<SessionChangeAction> actions = new List<SessionChangeAction>();
			Services.GetService<ISessionService>().SessionChange += (sender, e) => actions.Add(e.Action);

			((GameControlManager)Services.GetService<IGameControlService>()).GoBackToMainMenu();
			Host.RunFrames(2);

			Assert.IsType<RuntimeState_OutGame>(Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState);
			Assert.Null(Services.GetService<ISessionService>().Session);
			Assert.Equal(new[] { SessionChangeAction.Destructed }, actions);
			Assert.Null(Services.GetService<Cyrotor.Unity.Game.IGameService>().Game);
		}

		[Fact]
		public void AMessageThatTheClientSendsWhileNotConnectedIsReported()
		{
			ViewScene.Boot();
			GameClient client = new GameClient(new Session());
			Assert.Equal(GameClientConnectionState.DisconnectedFromServer, client.GameClientConnectionState);
			TextWriter console = Console.Error;
			StringWriter error = new StringWriter();
			Console.SetError(error);
			try
			{
				Message message = new GameClientChatMessage();
				client.SendMessageToServer(ref message);
			}
			finally
			{
				Console.SetError(console);
			}

			Assert.Contains("was not sent", error.ToString());
		}
	}
}
