namespace Cyrotor.Unity.Game
{
    /// <summary>
    /// Values follow lifecycle order: Created 0, Releasing 1, Released 2.
    /// </summary>
    public enum GameChangeAction
    {
        Created,
        Releasing,
        Released,

        // The names the game's interfaces use (003 GameInterface).
        CreateGame = Created,
        ReleaseGame = Releasing,
        DestroyGame = Released
    }
}
