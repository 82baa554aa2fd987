/*
 * Any is 0, so it is the default when the policy is unset.
 */
namespace Cyrotor.Unity.AI.BehaviourTree
{
    public enum CompletionPolicy
    {
        Any,
        All
    }
}
