/// <summary>
/// Launches a game server and then exposes it.
/// </summary>
public interface IGameServerLauncher
{
    IGameServer GameServer { get; }

    void Launch();
}
