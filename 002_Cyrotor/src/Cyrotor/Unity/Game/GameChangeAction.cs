/*
 * Created is 0; Releasing precedes Released in the order the names give.
 */
namespace Cyrotor.Unity.Game
{
    public enum GameChangeAction
    {
        Created,
        Releasing,
        Released
    }
}
