/// <summary>
/// Updates from a GameInterface; T must be a GameState type.
/// </summary>
public interface IGameStateUpdatable<T> where T : GameState
{
    void Update(GameInterface gameInterface);
}
