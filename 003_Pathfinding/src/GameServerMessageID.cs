/// <summary>
/// Server message identifiers in the 1000 range: PostOrderResponse, PostStateChange and Chat follow
/// PostOrder as 1102, 1103 and 1104.
/// </summary>
public enum GameServerMessageID
{
    InitiateConnectionResponse = 1001,
    PostOrder = 1101,
    PostOrderResponse,
    PostStateChange,
    Chat
}
