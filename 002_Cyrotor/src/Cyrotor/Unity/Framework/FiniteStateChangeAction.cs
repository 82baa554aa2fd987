/*
 * Begun is 0; Ending and Ended follow in the order their names give.
 */
namespace Cyrotor.Unity.Framework
{
    public enum FiniteStateChangeAction
    {
        Begun,
        Ending,
        Ended
    }
}
