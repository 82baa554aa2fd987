/*
 * Identifiers for client connection states and client message types.
 */
using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Messaging;
using Cyrotor.Unity.Game.Orders;

public enum GameClientConnectionState
{
    ConnectedToServer,
    ConnectingToServer,
    ConnectionToServerHasFailed,
    ConnectionToServerHasTimedOut,
    DisconnectedFromServer
}

public enum GameClientMessageID
{
    InitiateConnection = 2001,
    PostOrder = 2101,
    /// <summary>
    /// PostOrderResponse takes the implicit value 2102, and DownloadGame follows Chat as 2015.
    /// </summary>
    PostOrderResponse,
    State = 2013,
    Chat = 2014,
    DownloadGame,
}
