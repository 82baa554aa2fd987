/*
 * Client message asking the server for the game; the DownloadGame state sends it, and it has no
 * payload.
 */
using Cyrotor.Unity.Messaging;

public class GameClientDownloadGameMessage : GameClientMessage
{
    // Methods
    public GameClientDownloadGameMessage()
        : base(GameClientMessageID.DownloadGame)
    {
    }
}
