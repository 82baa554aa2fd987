/// <summary>
/// The server's names for the ids of the messages that clients send (GameClientMessageID). No
/// client message carries the two player controller ids yet.
/// </summary>
public enum GameMessageID
{
	GameClient_InitiateConnectionQuery = (int)GameClientMessageID.InitiateConnection,
	GameClient_PostOrderQuery = (int)GameClientMessageID.PostOrder,
	GameClient_PostOrderResult = (int)GameClientMessageID.PostOrderResponse,
	GameClientStateChange = (int)GameClientMessageID.State,
	PlayerControllerRequest = 2201,
	PlayerControllerUpdate,
}
