/*
 * Decision outcomes: increase the delta, decrease it, or keep it the same.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public enum DeltaManagerDecisionType
    {
        IncreaseDelta,
        DecreaseDelta,
        SameDelta
    }
}
