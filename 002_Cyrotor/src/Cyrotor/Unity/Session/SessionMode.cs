namespace Cyrotor.Unity.Session
{
    /// <summary>
    /// How a session is opened. Single: this user alone, hosting the game's server and client.
    /// </summary>
    public enum SessionMode
    {
        Single,
    }
}
