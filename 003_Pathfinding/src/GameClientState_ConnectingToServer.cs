/*
 * Starts the connection on entry, then polls the GameClient's connection state on each Run. Once
 * the outcome is known, it posts the connected or the disconnected state.
 */
using System;
using Cyrotor;
using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Game.Orders;
using Cyrotor.Unity.Math;
using Cyrotor.Unity.Session;
using Cyrotor.Unity.Steam;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Simulation.Messaging;
using UnityEngine;

public class GameClientState_ConnectingToServer : GameClientState
{
    // Methods
    public GameClientState_ConnectingToServer(GameClient gameClient)
        : base(gameClient)
    {
    }

    public override void Begin(params object[] parameters)
    {
        base.Begin(parameters);

        // Entering while connected posts nothing here, and the first Run moves on. A failed,
        // timed-out or already-connecting client throws, so the client must enter this state
        // disconnected, as a new GameClient is.
        switch (this.GameClient.GameClientConnectionState)
        {
            case GameClientConnectionState.ConnectedToServer: break;
            case GameClientConnectionState.ConnectionToServerHasFailed:
            case GameClientConnectionState.ConnectionToServerHasTimedOut: throw new NotImplementedException();

            case GameClientConnectionState.DisconnectedFromServer:
            {
                this.GameClient.Connect();
                break;
            }

            default:
                throw new NotImplementedException();
        }
    }

    public override void Run()
    {
        base.Run();

        // The connection state changes in GameClient.ProcessMessage while messages are drained
        // after the state machine steps. A 1001 reply received in one Update is therefore seen by
        // the Run of the next Update.
        switch (this.GameClient.GameClientConnectionState)
        {
            case GameClientConnectionState.ConnectedToServer:
            {
                this.GameClient.PostStateChange(typeof(GameClientState_ConnectedToServer));
                break;
            }

            case GameClientConnectionState.ConnectingToServer:
            {
                break;
            }

            case GameClientConnectionState.ConnectionToServerHasFailed: 
            case GameClientConnectionState.ConnectionToServerHasTimedOut: 
            // A host whose GameServer was missing lands here with the failed state, because
            // Connect set it without sending anything.
            case GameClientConnectionState.DisconnectedFromServer:
            {
                this.GameClient.PostStateChange(typeof(GameClientState_DisconnectedFromServer));
                break;
            }

            default:
                throw new NotImplementedException();
        }
    }
}
