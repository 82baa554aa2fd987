/*
 * Chat message from the client, carrying only the Chat id and no payload of its own.
 */
using Cyrotor.Unity.Messaging;

public class GameClientChatMessage : GameClientMessage
{
    // Methods
    public GameClientChatMessage()
        : base(GameClientMessageID.Chat)
    {
    }
}
