using System;
using System.Collections.Generic;
using System.IO;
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
		/// The boot scene's managers with the game's data; a game prefab and a dungeon with nothing
		/// in it; the runtime left in RuntimeState_OutGame.
		/// </summary>
		private static GameObject Boot(List<string> log)
		{
			GameObject root = ViewScene.Create(typeof(RuntimeManager), typeof(SessionManager), typeof(GameManager), typeof(SteamManager), typeof(SteamNetworkingManager), typeof(GameControlManager));
			Host.DataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Data");
			root.GetComponent<RuntimeManager>().Configuration = new string[] { "Dungeons" };
			GameObject gamePrefab = new GameObject("Game");
			gamePrefab.AddComponent<Game>();
			root.GetComponent<GameManager>().GamePrefab = gamePrefab;
			IGuiService guiService = ViewScene.Fake<IGuiService>();
			ViewScene.Fake<IGameEventService>();
			ViewScene.Set(ViewScene.Singleton<Dungeon>(), "staticContainer", new GameObject("StaticContainer").transform);
			ViewScene.Singleton<DungeonGenerator2>();
			ConstructionPanel constructionPanel = ViewScene.Singleton<ConstructionPanel>();
			ViewScene.Set(constructionPanel, "gameControlManager", root.GetComponent<GameControlManager>());
			ViewScene.Set(constructionPanel, "guiManager", guiService);
			ViewScene.Set(constructionPanel, "moduleDestructionToggle", constructionPanel.gameObject.AddComponent<AgeControlToggle>());
			ViewScene.Singleton<DialogPanel>();
			ViewScene.Singleton<HeroRecruitmentPanel>();
			Cyrotor.Diagnostics.MessageLogged += message => log.Add(message.Message);
			ViewScene.Start(root);
			Host.RunFrames(20);
			Assert.IsType<RuntimeState_OutGame>(Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState);
			return root;
		}

		private static Session CurrentSession()
		{
			return (Session)Services.GetService<ISessionService>().Session;
		}

		[Fact]
		public void NewGameRunsFromRuntimeStateOutGameThroughTheSessionServerAndClientToDungeonStartDungeon()
		{
			List<string> log = new List<string>();
			GameObject root = Boot(log);

			root.GetComponent<GameControlManager>().StartNewGame();
			Host.RunFrames(20);

			Assert.IsType<RuntimeState_Game>(Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState);
			Assert.True(CurrentSession().IsOpened);
			Assert.Equal(SessionMode.Single, CurrentSession().SessionMode);
			Assert.NotNull(Services.GetService<Cyrotor.Unity.Game.IGameService>().Game);
			Assert.Contains("Got response from server.", log);
			Assert.Contains("Waiting for the game server to launch the game...", log);
			string[] steps = { "The session has been created; opening the session in 'Single' mode", "The session has been opened.", "Launching the game server...", "Launching the game client...", "GameServerState_LaunchGame.", "The game has been ignited.", "Loading my game..." };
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
			ViewScene.Create();
			ViewScene.Fake<Cyrotor.Unity.Game.IGameService>();
			Session session = new Session();
			session.Open(SessionMode.Single);
			for (int frame = 0; frame < 10; frame++)
			{
				session.Update();
			}

			GameClient client = (GameClient)session.GameClient;
			Assert.Equal(GameClientConnectionState.ConnectedToServer, client.GameClientConnectionState);
			PlayerController playerController = new PlayerController(client) { PlayerID = "player#01" };
			TicketRaisedEventArgs raised = null;
			Ticket ticket;
			playerController.PostOrder(new TestOrder(), out ticket, (sender, e) => raised = e);
			Assert.False(ticket.Raised);
			for (int frame = 0; frame < 4; frame++)
			{
				session.Update();
			}

			Assert.True(ticket.Raised);
			Assert.Same(ticket.Order, raised.Order);
			Assert.Equal(PostOrderResponse.Processed, raised.Result);
		}

		[Fact]
		public void LeavingTheGameReleasesTheSessionAndReturnsTheRuntimeToRuntimeStateOutGame()
		{
			List<string> log = new List<string>();
			GameObject root = Boot(log);
			root.GetComponent<GameControlManager>().StartNewGame();
			Host.RunFrames(20);
			List<SessionChangeAction> actions = new List<SessionChangeAction>();
			Services.GetService<ISessionService>().SessionChange += (sender, e) => actions.Add(e.Action);

			root.GetComponent<GameControlManager>().GoBackToMainMenu();
			Host.RunFrames(2);

			Assert.IsType<RuntimeState_OutGame>(Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState);
			Assert.Null(Services.GetService<ISessionService>().Session);
			Assert.Equal(new[] { SessionChangeAction.Destructed }, actions);
			Assert.Null(Services.GetService<Cyrotor.Unity.Game.IGameService>().Game);
		}

		[Fact]
		public void AMessageThatTheClientSendsWhileNotConnectedIsReported()
		{
			ViewScene.Create();
			ViewScene.Fake<Cyrotor.Unity.Game.IGameService>();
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
