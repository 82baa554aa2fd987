namespace Cyrotor.Unity.AI.Amas.AVT
{
    /// <summary>
    /// A reversal decreases the delta; a move that keeps its direction increases it, except right
    /// after a reversal, where it keeps it. No decision is made for the first move (null).
    /// </summary>
    public class DeltaManagerDecision : IDeltaManagerDecision
    {
        private DeltaManagerDirection? lastDirection;

        public DeltaManagerDecisionType? GetNextDecision(DeltaManagerDirection? direction)
        {
            var decision = this.GetNextDecisionIf(direction);
            this.lastDirection = direction;
            return decision;
        }

        public DeltaManagerDecisionType? GetNextDecisionIf(DeltaManagerDirection? direction)
        {
            switch (direction)
            {
                case null:
                    return null;
                case DeltaManagerDirection.Direct:
                    return this.lastDirection == DeltaManagerDirection.Indirect ? DeltaManagerDecisionType.SameDelta : DeltaManagerDecisionType.IncreaseDelta;
                case DeltaManagerDirection.Indirect:
                    return DeltaManagerDecisionType.DecreaseDelta;
                default:
                    return DeltaManagerDecisionType.SameDelta;
            }
        }

        public void ResetState()
        {
            this.lastDirection = null;
        }
    }
}
