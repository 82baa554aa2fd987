/*
 * Base for client messages, passing each GameClientMessageID to Message as a short id.
 */
using Cyrotor.Unity.Messaging;

public abstract class GameClientMessage : Message
{
    // Methods
    public GameClientMessage(GameClientMessageID id)
        : base((short)id)
    {
    }
}
