/*
 * Maps a nullable direction to a nullable decision type. GetNextDecisionIf has the same signature
 * as GetNextDecision, and ResetState resets the decider.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public interface IDeltaManagerDecision
    {
        DeltaManagerDecisionType? GetNextDecision(DeltaManagerDirection? direction);

        DeltaManagerDecisionType? GetNextDecisionIf(DeltaManagerDirection? direction);

        void ResetState();
    }
}
