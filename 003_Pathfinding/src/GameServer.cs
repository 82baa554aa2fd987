/*
 * Runs the host side of a session. It registers two server states, starts the launch state, keeps
 * one connection record per remote Steam ID, and exchanges messages through a MessageBox built on
 * Steam game-server networking. Client orders arrive as post-order messages and wait in a queue,
 * and Update releases them one at a time. Each order is preprocessed, numbered and broadcast to
 * all clients, and the next order waits until the local user reports a result. Explicit disposal
 * releases the game through the game service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Game.Orders;
using Cyrotor.Unity.Messaging;
using Cyrotor.Unity.Network;
using Cyrotor.Unity.Steam;
using UnityEngine;

public class GameServer : GameInterface, IDisposable, IGameInterface, IGameServer
{
	/// <summary>
	/// Serial given to the next accepted order. It increments after each one, so the first order
	/// gets 0.
	/// </summary>
	private ulong nextPendingOrderSerial;

	public GameServer(Session session)
		: base(session)
	{
		FiniteStateMachine.RegisterState(new GameServerState_LaunchGame(this));
		FiniteStateMachine.RegisterState(new GameServerState_GameLaunchedAndReady(this));
		PostStateChange(typeof(GameServerState_LaunchGame));

		var networkingProxy = new SteamNetworkingProxy(SteamAPI.SteamGameServerNetworking, true);

		// Message
		this.MessageBox = new MessageBox(networkingProxy);
		this.GameClientConnections = new Dictionary<ulong, GameClientConnection>();
		this.PendingOrders = new Queue<GameClientPostOrderMessage>();
		this.PendingOrder = null;
		this.nextPendingOrderSerial = 0UL;
	}

	~GameServer()
	{
		UnityEngine.Debug.Log("Game server has been deleted.");
	}
	public Dictionary<ulong, GameClientConnection> GameClientConnections { get; private set; }
	/// <summary>
	/// The order that has been broadcast and is waiting for a result. While it is set,
	/// ProcessOrders takes nothing from the queue.
	/// </summary>
	private Cyrotor.Unity.Game.Orders.Order PendingOrder { get; set; }
	private Queue<GameClientPostOrderMessage> PendingOrders { get; set; }

	#region IGameInterface

	/// <summary>
	/// Builds the recipient list from every connection's remote Steam ID, including the local user
	/// once it has connected, and sends the message to all of them in one call. Nothing is sent if
	/// MessageBox is null.
	/// </summary>
	public void SendMessageToClients(ref Message message)
	{
		if (this.MessageBox != null)
		{
			SteamID[] recipients = new SteamID[this.GameClientConnections.Count];
			int i = 0;
			foreach (var connection in this.GameClientConnections)
			{
				recipients[i++] = connection.Value.SteamIDRemote;
			}
			this.MessageBox.SendMessage(ref message, recipients);
		}
	}

	#endregion

	#region ISessionInterface

	/// <summary>
	/// Passes the message to the server's own MessageBox together with the local user's Steam ID.
	/// </summary>
	public override void SendMessageToServer(ref Message message)
	{
		if (this.MessageBox != null)
		{
			this.MessageBox.PushMessage(ref message, this.SteamIDUser);
		}
	}

	/// <summary>
	/// Orders are released after the base update on each frame.
	/// </summary>
	public override void Update()
	{
		base.Update();
		this.ProcessOrders();
	}

	#endregion

	#region MessageBox

	protected override void ProcessMessage(ref IMessage message, ref SteamID steamIDRemote)
	{
		GameClientConnection gameServerConnection;
		
		switch (message.ID)
		{
			// The first query from a Steam ID creates a connection in the ConnectedToServer state.
			// A repeated query reuses the existing record and is answered again.
			case (short)GameMessageID.GameClient_InitiateConnectionQuery:
				if (this.GameClientConnections.TryGetValue(steamIDRemote, out gameServerConnection) == false)
				{
					gameServerConnection = new GameClientConnection()
					{
						GameClientConnectionState = GameClientConnectionState.ConnectedToServer,
						GameClientState = string.Empty,
						SteamIDRemote = steamIDRemote,
					};

					this.GameClientConnections.Add(steamIDRemote, gameServerConnection);
					
					// When the query comes from this machine's own user, the server MessageBox is
					// connected directly to the local game client's message pipe. If that client
					// is missing, the break also skips the response below.
					bool localSteamIDRemote = (steamIDRemote == this.SteamIDUser);
					
					if (localSteamIDRemote)
					{
						GameClient gameClient = this.Session.GameClient as GameClient;
						if (gameClient == null)
						{
							Diagnostics.LogError("The game client is null.");
							break;
						}

						this.MessageBox.Connect(steamIDRemote, gameClient.MessageBox.MessagePipe);
					}
				}

				// Every query, new or repeated, gets a response that goes only to the sender.
				Message serverConnectionAcceptedMessage = new GameServerInitiateConnectionResponseMessage();
				this.MessageBox.SendMessage(ref serverConnectionAcceptedMessage, new SteamID[] { steamIDRemote });
				break;

			case (short)GameMessageID.GameClient_PostOrderQuery:
				// Orders are only queued here. ProcessOrders handles them during Update.
				Diagnostics.Assert(message is GameClientPostOrderMessage, "Invalid message type. We expect a GameClienPostOrderMessage.");
				this.PendingOrders.Enqueue(message as GameClientPostOrderMessage);
				break;

			// Only the local user's result clears PendingOrder and lets the next queued order
			// through. Results from other clients are ignored.
			case (short)GameMessageID.GameClient_PostOrderResult:
				if (steamIDRemote == this.SteamIDUser)
				{
					this.PendingOrder = null;
				}
				break;

			case (short)GameMessageID.GameClientStateChange:
				{
					if (this.GameClientConnections.TryGetValue(steamIDRemote, out gameServerConnection) == false)
					{
						break;
					}

					// Records the client's current state as the assembly-qualified name of its
					// type, which VerifyGameClientStateSynchronization compares against. Messages
					// from Steam IDs with no connection are dropped.
					gameServerConnection.GameClientState = (message as GameClientStateMessage).AssemblyQualifiedName;
					break;
				}

			// The server accepts player controller messages but does nothing with them.
			case (short)GameMessageID.PlayerControllerRequest:
			case (short)GameMessageID.PlayerControllerUpdate:
				break;

			default:
				// Empty
				break;
		}
	}

	#endregion

	#region Disposable

	/// <summary>
	/// Only explicit disposal asks the game service to release the game. The finalizer path skips
	/// that step and goes straight to base cleanup.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			IGameService gameService = Services.GetService<IGameService>();
			gameService.ReleaseGame();
		}

		base.Dispose(disposing);
	}

	#endregion

	#region Functions
	/// <summary>
	/// Does nothing while an order is pending. Otherwise it dequeues until one order is accepted
	/// and skips null orders. An accepted order becomes PendingOrder, gets the next serial, is
	/// broadcast, and ends the loop. A rejected order is answered with an Error response when its
	/// ticket number is nonzero, and the loop moves on to the next order.
	/// </summary>
	private void ProcessOrders()
	{
		if (this.PendingOrder == null)
		{
			while (this.PendingOrders.Count > 0)
			{
				GameClientPostOrderMessage gameClientPostOrderMessage = this.PendingOrders.Dequeue();
				
				Cyrotor.Unity.Game.Orders.Order order = gameClientPostOrderMessage.Order;
				
				if (order == null)
				{
					continue;
				}

				PostOrderResponse postOrderResponse = PostOrderResponse.Succeeded;

				// Preprocess.
				bool canBeProcessed = true;
				// Only orders that are also of type Order are preprocessed. Order types with no
				// entry in orderProcessorInfoByType pass without a check.
				if (order is Order)
				{
					OrderProcessorInfo orderProcessorInfo;
					if (orderProcessorInfoByType.TryGetValue(order.GetType(), out orderProcessorInfo))
					{
						canBeProcessed = orderProcessorInfo.Preprocess(order);
					}
				}

				if (canBeProcessed)
				{
					this.PendingOrder = order;
					this.PendingOrder.Serial = this.nextPendingOrderSerial++;

					Message orderMessage = new GameServerPostOrderMessage(this.PendingOrder);
					this.SendMessageToClients(ref orderMessage);
					break;
				}
				else
				{
					postOrderResponse = PostOrderResponse.Error;
				}

				// Only rejected orders reach this point, because an accepted order breaks out of
				// the loop above. The Error response goes to every client.
				if (order.TicketNumber != 0)
				{
					Message messageError = new GameServerPostOrderResponseMessage(order, postOrderResponse);
					this.SendMessageToClients(ref messageError);
				}
			}
		}
	}

	#endregion
}
