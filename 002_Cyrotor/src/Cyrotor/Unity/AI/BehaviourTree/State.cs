/*
 * Four node states. Running is 0, so it is the default value.
 */
namespace Cyrotor.Unity.AI.BehaviourTree
{
    public enum State
    {
        Running,
        Success,
        Failure,
        FinalSuccess
    }
}
