/*
 * Runs the client side of a game session. A state machine drives connecting, then downloading or
 * launching the game, while messages from the server change the connection state, queue orders,
 * answer tickets and force state changes. Update first lets the base class step the state machine
 * and drain incoming messages, then advances queued orders one at a time through a coroutine.
 * Callers trace an order through IGameClient.Trace to get a Ticket. The ticket is raised either
 * when the server answers for that ticket number or when the order finishes locally, and whichever
 * comes first removes the ticket list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Game.Orders;
using Cyrotor.Unity.Math;
using Cyrotor.Unity.Messaging;
using Cyrotor.Unity.Session;
using Cyrotor.Unity.Steam;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Simulation.Orders;
using Cyrotor.Unity.Simulation.Messaging;
using UnityEngine;

public class GameClient : GameInterface, IGameClient
{
    // Fields
    private bool disposed = false;
    /// <summary>
    /// Starts disconnected, so the first ConnectingToServer.Begin takes the path that calls
    /// Connect.
    /// </summary>
    private GameClientConnectionState connectionState = GameClientConnectionState.DisconnectedFromServer;
    /// <summary>
    /// Coroutine of the order being processed; null means none is running and the next queued order
    /// may start.
    /// </summary>
    private Cyrotor.Coroutine orderProcessing;
    /// <summary>
    /// Orders posted by the server wait here in arrival order, and UpdateOrder runs them one at a
    /// time.
    /// </summary>
    private Queue<Cyrotor.Unity.Game.Orders.Order> orderQueue = new Queue<Cyrotor.Unity.Game.Orders.Order>();
    /// <summary>
    /// Tickets are grouped by the order's TicketNumber, and a list is removed as a whole once it
    /// has been raised.
    /// </summary>
    private Dictionary<UInt64, List<Ticket>> ticketsByOrderID = new Dictionary<UInt64, List<Ticket>>();

    // Events
    public event EventHandler<GameClientConnectionStateChangeEventArgs> GameClientConnectionStateChange;

    // Constructor, destructor
    public GameClient(Session session)
        : base(session)
    {
        // Each state gets this client so its Begin and Run can read the connection state and post
        // the next state.
        this.FiniteStateMachine.RegisterInitialState(new GameClientState_ConnectingToServer(this));
        this.FiniteStateMachine.RegisterState(new GameClientState_ConnectedToServer(this));
        this.FiniteStateMachine.RegisterState(new GameClientState_DisconnectedFromServer(this));
        this.FiniteStateMachine.RegisterState(new GameClientState_DownloadGame(this));
        this.FiniteStateMachine.RegisterState(new GameClientState_LaunchGame(this));
        this.FiniteStateMachine.RegisterState(new GameClientState_GameLaunchedAndReady(this));

        // _StateConnectingToServer
        this.PostStateChange(typeof(GameClientState_ConnectingToServer));

        // ConnectingToServer.Begin calls Connect, which uses MessageBox, so the state posted above
        // must not begin before this assignment.
        SteamNetworkingProxy steamNetworkingProxy = new SteamNetworkingProxy(SteamAPI.SteamNetworking, false);
        this.MessageBox = new MessageBox(steamNetworkingProxy);

        // The Steam networking event is hooked only while Steam runs, and Dispose unhooks it under
        // the same test.
        if (SteamAPI.IsSteamRunning)
        {
            ISteamNetworkingService steamNetworkingService = Services.GetService<ISteamNetworkingService>();
            steamNetworkingService.MessageReceived += new EventHandler<SteamNetworkingMessageReceivedEventArgs>(SteamNetworkingService_MessageReceived);
        }
    }

    void IGameClient.Trace(Cyrotor.Unity.Game.Orders.Order order, out Ticket ticket, EventHandler<TicketRaisedEventArgs> eventHandler)
    {
        // Checked before the Ticket is built, because the Ticket constructor writes to the order.
        if (order == null)
        {
            throw new System.ArgumentNullException("order");
        }

        // Building the Ticket stamps the order with a fresh TicketNumber, so the key is read only
        // after construction. For example, after Ticket.ResetCounter(0) the first traced order
        // gets number 1 and is filed under key 1.
        ticket = new Ticket(order, eventHandler);
        List<Ticket> tickets = null;
        // If the number is already present, for example after Ticket.ResetCounter, the new ticket
        // is appended to that existing list.
        if (!this.ticketsByOrderID.TryGetValue(order.TicketNumber, out tickets))
        {
            tickets = new List<Ticket>();
            this.ticketsByOrderID.Add(order.TicketNumber, tickets);
        }

        tickets.Add(ticket);
    }
    
    /// <summary>
    /// Only logs; the base finalizer then runs Dispose(false).
    /// </summary>
    ~GameClient()
    {
        UnityEngine.Debug.Log("Game client has been deleted.");
    }

    // Properties
    public GameClientConnectionState GameClientConnectionState
    {
        get
        {
            return this.connectionState;
        }

        // The event is raised only on an actual change, so setting the same state twice notifies
        // once.
        protected set
        {
            if (this.connectionState != value)
            {
                this.connectionState = value;
                this.OnGameClientConnectionStateChange(new GameClientConnectionStateChangeEventArgs(this.connectionState));
            }
        }
    }

    /// <summary>
    /// Zero after Connect resets it; when hosting, it becomes this user's own id.
    /// </summary>
    public SteamID SteamIDServer { get; private set; }

    /// <summary>
    /// The message is dropped without notice when MessageBox is null, as it is after Dispose.
    /// </summary>
    public override void SendMessageToServer(ref Message message)
    {
        if (this.SteamIDServer != null && this.MessageBox != null)
        {
            this.MessageBox.SendMessage(ref message, this.SteamIDServer);
        }
    }

    /// <summary>
    /// The base call steps the state machine and drains incoming messages first, so an order queued
    /// by a message in this call can start in UpdateOrder right away.
    /// </summary>
    public override void Update()
    {
        base.Update();
        this.UpdateOrder();
    }

    /// <summary>
    /// Does nothing while connecting or connected. From a failed, timed-out or disconnected state
    /// it sends the initiation message and moves to ConnectingToServer, and the server's 1001 reply
    /// later sets ConnectedToServer in ProcessMessage.
    /// </summary>
    internal void Connect()
    {
        switch (this.GameClientConnectionState)
        {
            case GameClientConnectionState.ConnectedToServer:
            case GameClientConnectionState.ConnectingToServer:
                break;
            case GameClientConnectionState.ConnectionToServerHasFailed:
            case GameClientConnectionState.ConnectionToServerHasTimedOut:
            case GameClientConnectionState.DisconnectedFromServer:
            {
                // Reset first, so a failed connect never leaves an old server id.
                this.SteamIDServer = SteamID.Zero;

                // A hosting client addresses itself: its server id is its own user id, and its
                // MessageBox is joined to the local GameServer's message pipe.
                if (this.Session.IsHosting)
                {
                    this.SteamIDServer = this.SteamIDUser;
                    GameServer gameServer = this.Session.GameServer as GameServer;
                    if (gameServer == null)
                    {
                        Diagnostics.LogError("The game server is null.");
                        // Breaking out with the failed state skips the initiation message, so
                        // ConnectingToServer.Run then moves to the disconnected state.
                        this.GameClientConnectionState = GameClientConnectionState.ConnectionToServerHasFailed;
                        break;
                    }
                    this.MessageBox.Connect(this.SteamIDUser, gameServer.MessageBox.MessagePipe);
                }

                Message message = new GameClientInitiateConnectionMessage();
                this.SendMessageToServer(ref message);
                this.GameClientConnectionState = GameClientConnectionState.ConnectingToServer;
                break;
            }

            // Any other enum value throws.
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Only a failed or timed-out connection changes, to DisconnectedFromServer. The connected,
    /// connecting and disconnected states are left as they are, and any other value throws.
    /// </summary>
    internal void Disconnect()
    {
        switch (this.GameClientConnectionState)
        {
            case GameClientConnectionState.ConnectedToServer:
            case GameClientConnectionState.ConnectingToServer:
                break;
            case GameClientConnectionState.ConnectionToServerHasFailed:
            case GameClientConnectionState.ConnectionToServerHasTimedOut:
                this.GameClientConnectionState = GameClientConnectionState.DisconnectedFromServer;
                break;
            case GameClientConnectionState.DisconnectedFromServer: break;
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The Steam handler is removed once, guarded by disposed, but the game is released on every
    /// call with disposing true. This cleanup runs before the base call, which drops the shared
    /// references.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            if (disposing && SteamAPI.IsSteamRunning)
            {
                ISteamNetworkingService steamNetworkingService = Services.GetService<ISteamNetworkingService>();
                steamNetworkingService.MessageReceived -= new EventHandler<SteamNetworkingMessageReceivedEventArgs>(SteamNetworkingService_MessageReceived);
            }

            this.disposed = true;
        }

        if (disposing)
        {
            IGameService gameService = Services.GetService<IGameService>();
            gameService.ReleaseGame();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Raised only by the GameClientConnectionState setter, and only on an actual change.
    /// </summary>
    protected virtual void OnGameClientConnectionStateChange(GameClientConnectionStateChangeEventArgs e)
    {
        if (this.GameClientConnectionStateChange != null)
        {
            this.GameClientConnectionStateChange(this, e);
        }
    }

    /// <summary>
    /// Only ids 1001, 1101, 1102 and 1103 are handled; any other id is ignored.
    /// </summary>
    protected override void ProcessMessage(ref IMessage message, ref SteamID steamIDRemote)
    {
        switch (message.ID)
        {
            case 1001:
            {
                Diagnostics.Log("Got response from server.");
                this.GameClientConnectionState = GameClientConnectionState.ConnectedToServer;
                break;
            }

            case 1101:
            {
                Diagnostics.Assert(message is GameServerPostOrderMessage, "Invalid message type. {0}", message.GetType());
                GameServerPostOrderMessage gameServerPostOrderMessage = message as GameServerPostOrderMessage;
                Cyrotor.Unity.Game.Orders.Order order = gameServerPostOrderMessage.Order;
                // The order is only queued here; UpdateOrder starts it in this or a later Update.
                this.orderQueue.Enqueue(order);
                break;
            }

            case 1102:
            {
                Diagnostics.Assert(message is GameServerPostOrderResponseMessage, "Invalid message type");
                GameServerPostOrderResponseMessage gscorc = message as GameServerPostOrderResponseMessage;

                List<Ticket> tickets = null;
                // The server's answer raises every ticket filed under the order's number and drops
                // the list, so a later local completion of that number finds nothing.
                if (this.ticketsByOrderID.TryGetValue(gscorc.Order.TicketNumber, out tickets))
                {
                    for (int i = 0; i < tickets.Count; ++i)
                    {
                        tickets[i].Raise(gscorc.Response);
                    }

                    this.ticketsByOrderID.Remove(gscorc.Order.TicketNumber);
                }

                break;
            }

            case 1103:
            {
                GameServerPostStateChangeMessage gsoscpc = message as GameServerPostStateChangeMessage;
                try
                {
                    // The server names the next state by assembly-qualified type name, the same
                    // form GameClientStateMessage uses in the other direction, and it is posted
                    // with no parameters.
                    Type type = Type.GetType(gsoscpc.AssemblyQualifiedName);
                    this.PostStateChange(type, new object[] { });
                }
                catch
                {
                    throw;
                }

                break;
            }
        }
    }

    private void SteamNetworkingService_MessageReceived(object sender, SteamNetworkingMessageReceivedEventArgs e)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Starts at most one order per call. This method advances a newly started coroutine with Run
    /// only from the next call on, and the next queued order waits until IsFinished clears
    /// orderProcessing.
    /// </summary>
    private void UpdateOrder()
    {
        if (this.orderProcessing == null)
        {
            if (this.orderQueue.Count > 0)
            {
                Cyrotor.Unity.Game.Orders.Order order = this.orderQueue.Dequeue();
                this.orderProcessing = Cyrotor.Coroutine.StartCoroutine(this.ProcessOrder(order), null);
            }
        }
        else
        {
            this.orderProcessing.Run();
            if (this.orderProcessing.IsFinished)
            {
                this.orderProcessing = null;
            }
        }
    }

    private IEnumerator ProcessOrder(Cyrotor.Unity.Game.Orders.Order order)
    {
        if (order is Order)
        {
        }
        else
        {
            OrderProcessorInfo orderProcessorInfo;
            // Processors are looked up by the order's exact runtime type. An order with no
            // registered processor is still acknowledged, and its tickets are still raised.
            if (this.orderProcessorInfoByType.TryGetValue(order.GetType(), out orderProcessorInfo))
            {
                yield return orderProcessorInfo.Process(order);
            }
        }

        // The acknowledgement carries the order's Serial, not its TicketNumber.
        Message aknowledge = new GameClientPostOrderResponseMessage(order.Serial);
        this.SendMessageToServer(ref aknowledge);

        List<Ticket> tickets = null;
        // Tickets still filed under this number, meaning those the server's 1102 reply has not
        // already raised, are raised as Processed and removed.
        if (this.ticketsByOrderID.TryGetValue(order.TicketNumber, out tickets))
        {
            for (int i = 0; i < tickets.Count; ++i)
            {
                tickets[i].Raise(PostOrderResponse.Processed);
            }

            this.ticketsByOrderID.Remove(order.TicketNumber);
        }
    }
}
