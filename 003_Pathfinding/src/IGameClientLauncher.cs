/// <summary>
/// Launches a game client and then exposes it.
/// </summary>
public interface IGameClientLauncher
{
    IGameClient GameClient { get; }

    void Launch();
}
