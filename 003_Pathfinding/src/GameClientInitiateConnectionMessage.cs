/*
 * Client message that opens a connection; GameClient.Connect sends it, and the server's reply
 * arrives as message 1001.
 */
using Cyrotor.Unity.Messaging;

public class GameClientInitiateConnectionMessage : GameClientMessage
{
    // Methods
    public GameClientInitiateConnectionMessage()
        : base(GameClientMessageID.InitiateConnection)
    {
    }
}
