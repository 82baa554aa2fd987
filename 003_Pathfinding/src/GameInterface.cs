/*
 * Shared base for a game participant. It owns the state machine, the message box and the game
 * reference, listens to the session and the game service, and builds order processors from
 * attributes on the concrete class. Each Update steps the state machine, then drains every waiting
 * message into ProcessMessage, which subclasses override. Dispose(true) aborts the state machine,
 * detaches handlers and disposes the message box, while the finalizer path only drops references.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Game.Orders;
using Cyrotor.Unity.Messaging;
using Cyrotor.Unity.Session;
using Cyrotor.Unity.Steam;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Simulation.Messaging;
using UnityEngine;

public abstract class GameInterface: IGameInterface
{
    // Fields
    protected Dictionary<Type, OrderProcessorInfo> orderProcessorInfoByType = new Dictionary<Type, OrderProcessorInfo>();
    /// <summary>
    /// Set once cleanup has run; later Dispose calls do nothing.
    /// </summary>
    private bool disposed = false;
    /// <summary>
    /// Marks that the managed cleanup has started, so a Dispose(true) re-entered before disposed is
    /// set does not repeat it.
    /// </summary>
    private bool disposing = false;

    // Events
    public event EventHandler<FiniteStateChangeEventArgs> StateChange;

    // Constructor, destructor
    public GameInterface(Session session)
    {
        Diagnostics.Assert(session != null);
        this.Session = session;
        this.Session.SessionChange += new EventHandler<SessionChangeEventArgs>(Session_SessionChange);

        // Zero unless Steam is running, in which case it holds the signed-in user's id.
        this.SteamIDUser = SteamID.Zero;

        if (SteamAPI.IsSteamRunning)
        {
            this.SteamIDUser = SteamAPI.SteamUser.SteamID;
        }

        this.FiniteStateMachine = new FiniteStateMachine();
        this.FiniteStateMachine.StateChange += new EventHandler<FiniteStateChangeEventArgs>(FiniteStateMachine_StateChange);

        // A missing game service is only logged, and Game is then never set by notifications.
        this.GameService = Services.GetService<IGameService>();
        if (this.GameService != null)
        {
            this.GameService.GameChange += new EventHandler<GameChangeEventArgs>(GameService_GameChange);
            this.GameService.CreateGameComplete += new EventHandler<CreateGameCompleteEventArgs>(GameService_CreateGameComplete);
        }
        else
        {
            Diagnostics.LogError("The game service is missing.");
        }

        // Order processor registration.
        OrderProcessorAttribute[] orderProcessorAttributes = (OrderProcessorAttribute[])this.GetType().GetCustomAttributes(typeof(OrderProcessorAttribute), true);
        // Attributes come from the concrete type and its bases, since inherit is true. Two
        // attributes naming the same OrderType make Dictionary.Add throw ArgumentException, which
        // fails construction.
        for (int iAttribute = 0; iAttribute < orderProcessorAttributes.Length; ++iAttribute)
        {
            OrderProcessorInfo orderProcessorInfo = new OrderProcessorInfo();
            orderProcessorInfo.Initialize(this, orderProcessorAttributes[iAttribute]);
            this.orderProcessorInfoByType.Add(orderProcessorAttributes[iAttribute].OrderType, orderProcessorInfo);
        }

    }

    ~GameInterface()
    {
        // Dispose(false) skips handler removal and message box disposal and only drops references.
        this.Dispose(false);
        this.Session = null;
    }

    // Properties
    public FiniteState CurrentState
    {
        get
        {
            return this.FiniteStateMachine.CurrentState;
        }
    }

    /// <summary>
    /// Set and cleared only by GameService_GameChange.
    /// </summary>
    public Game Game { get; private set; }

    public MessageBox MessageBox { get; protected set; }

    public SteamID SteamIDUser { get; private set; }

    internal Session Session { get; private set; }

    protected IGameService GameService { get; private set; }

    protected FiniteStateMachine FiniteStateMachine { get; private set; }

    // Methods
    public abstract void SendMessageToServer(ref Message message);

    public void Dispose()
    {
        this.Dispose(true);
    }

    public void PostStateChange(Type type, params object[] parameters)
    {
        this.FiniteStateMachine.PostStateChange(type, parameters);
    }

    /// <summary>
    /// Sends to every listed remote; nothing is sent once MessageBox is null.
    /// </summary>
    public void SendMessage(ref Message message, params SteamID[] steamIDRemotes)
    {
        if (this.MessageBox != null)
        {
            this.MessageBox.SendMessage(ref message, steamIDRemotes);
        }
    }

    /// <summary>
    /// The state machine steps before messages are drained, so states see the effect of this call's
    /// messages only on the next Update. Must not be called after Dispose, which sets
    /// FiniteStateMachine to null.
    /// </summary>
    public virtual void Update()
    {
        this.FiniteStateMachine.Update();

        IMessage message;
        SteamID steamIDRemote;
        if (this.MessageBox != null)
        {
            // Drains every waiting message in one call, not one per frame.
            while (this.MessageBox.TryReceiveMessage(out message, out steamIDRemote))
            {
                this.ProcessMessage(ref message, ref steamIDRemote);
            }
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            Debug.Log(string.Format("Disposing({0})...", disposing.ToString()));

            if (!this.disposing && disposing)
            {
                this.disposing = disposing;

                // Aborting first lets the current state end while the message box and service
                // handlers are still attached.
                this.FiniteStateMachine.Abort();

                if (this.GameService != null)
                {
                    GameService.GameChange -= new EventHandler<GameChangeEventArgs>(GameService_GameChange);
                    this.GameService.CreateGameComplete -= new EventHandler<CreateGameCompleteEventArgs>(GameService_CreateGameComplete);
                }

                if (this.Session != null)
                {
                    this.Session.SessionChange -= new EventHandler<SessionChangeEventArgs>(Session_SessionChange);
                }

                if (this.MessageBox != null)
                {
                    this.MessageBox.Dispose();
                    this.MessageBox = null;
                }
            }

            // References are dropped whether or not the managed cleanup ran, so the instance is
            // unusable after any Dispose call.
            this.FiniteStateMachine = null;
            this.GameService = null;
            this.MessageBox = null;
            this.Session = null;

            this.disposed = true;
        }
    }

    protected virtual void FiniteStateMachine_StateChange(object sender, FiniteStateChangeEventArgs e)
    {
        if (this.StateChange != null)
        {
            this.StateChange(sender, e);
        }
    }

    protected virtual void ProcessMessage(ref IMessage message, ref SteamID steamIDRemote)
    {
    }

    protected virtual void Session_SessionChange(object sender, SessionChangeEventArgs e)
    {
        switch (e.Action)
        {
            // Only ExitSession is acted on, and it must come from this interface's own session.
            case SessionChangeAction.ExitSession:
                {
                    Diagnostics.Assert(e.Session == this.Session);
                    // The session handler is detached when the session exits, or earlier on Dispose.
                    this.Session.SessionChange -= new EventHandler<SessionChangeEventArgs>(Session_SessionChange);
                    break;
                }
        }
    }

    private void GameService_GameChange(object sender, GameChangeEventArgs e)
    {
        Diagnostics.Log("The game interface ({0}) has received the game change notification: '{1}'.", new object[] { this.GetType().ToString(), e.Action.ToString() });
        // Created stores the new game and asserts that none was held. Releasing and Released both
        // clear it, so Game is already null while the release is still under way.
        switch (e.Action)
        {
            case GameChangeAction.Created:
                {
                    Diagnostics.Assert(this.Game == null, "The interface should not have a non-null game at this stage.");
                    this.Game = e.Game as Game;
                    Diagnostics.Assert(this.Game != null, "The game that was just created is null.");
                    break;
                }
            case GameChangeAction.Releasing:
            case GameChangeAction.Released:
                {
                    Diagnostics.Assert(this.Game == null || this.Game == e.Game);
                    this.Game = null;
                    break;
                }
        }
    }

    private void GameService_CreateGameComplete(object sender, CreateGameCompleteEventArgs e)
    {
    }
}

/// <summary>
/// Empty base for the states of a game interface.
/// </summary>
public class GameState : FiniteState
{
}
