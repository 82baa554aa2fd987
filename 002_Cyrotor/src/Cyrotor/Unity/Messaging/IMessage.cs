namespace Cyrotor.Unity.Messaging
{
    /// <summary>
    /// A message of the game's messaging, known by its ID.
    /// </summary>
    public interface IMessage
    {
        short ID { get; }
    }
}
