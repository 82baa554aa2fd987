/*
 * Keeps the step size of an adaptive value tracker: each AdjustDelta turns a move direction into a
 * decision, applies it through the geometric evolution and clamps the result to [DeltaMin,
 * DeltaMax]. GetDeltaIf runs the same computation through the decision's non-recording query, so
 * it previews a delta without changing any state. Reconfigure must run before use, since it sets
 * the bounds and resets the delta to DeltaMax.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    /// <summary>
    /// Changes the delta as its decision says, geometrically, within [DeltaMin, DeltaMax].
    /// </summary>
    public class DeltaManager : IAdvancedDeltaManager
    {
        private readonly IDeltaManagerDecision deltaManagerDecision;

        private readonly IGeometricDeltaEvolution deltaEvolution;

        public DeltaManager(IDeltaManagerDecision deltaManagerDecision, IGeometricDeltaEvolution deltaEvolution)
        {
            this.deltaManagerDecision = deltaManagerDecision;
            this.deltaEvolution = deltaEvolution;
        }

        public IAdvancedDeltaManager AdvancedDeltaManager
        {
            get { return this; }
        }

        public double Delta { get; set; }

        public double DeltaMax { get; set; }

        public double DeltaMin { get; set; }

        /// <summary>
        /// Increases since the last decrease.
        /// </summary>
        public int GeometricStepNumber { get; set; }

        /// <summary>
        /// Increases that take the delta from DeltaMin to DeltaMax.
        /// </summary>
        public int NumberOfGeometricSteps { get; private set; }

        public void AdjustDelta(DeltaManagerDirection? direction)
        {
            var decision = this.deltaManagerDecision.GetNextDecision(direction);
            this.Delta = this.GetDelta(decision);
            // A null decision (the first move) and SameDelta leave the step count as it is.
            if (decision == DeltaManagerDecisionType.IncreaseDelta)
            {
                this.GeometricStepNumber++;
            }
            else if (decision == DeltaManagerDecisionType.DecreaseDelta)
            {
                this.GeometricStepNumber = 0;
            }
        }

        public double GetDeltaIf(DeltaManagerDirection? direction)
        {
            return this.GetDelta(this.deltaManagerDecision.GetNextDecisionIf(direction));
        }

        /// <summary>
        /// Sets the bounds (range is the upper one) and resets the state.
        /// </summary>
        public void Reconfigure(double deltaMin, decimal range)
        {
            this.DeltaMin = deltaMin;
            this.DeltaMax = (double)range;
            // With DeltaMax 10, DeltaMin 0.1 and factor 2, log2(100) is about 6.64, giving 7
            // steps.
            this.NumberOfGeometricSteps = (int)System.Math.Ceiling(System.Math.Log(this.DeltaMax / this.DeltaMin, this.deltaEvolution.IncreaseFactor));
            // Runs after the bounds are set, because it restarts the delta from the new DeltaMax.
            this.ResetState();
        }

        /// <summary>
        /// Forgets past moves and starts again from the largest delta.
        /// </summary>
        public void ResetState()
        {
            this.deltaManagerDecision.ResetState();
            this.GeometricStepNumber = 0;
            this.Delta = this.DeltaMax;
        }

        private double GetDelta(DeltaManagerDecisionType? decision)
        {
            switch (decision)
            {
                case DeltaManagerDecisionType.IncreaseDelta:
                    // With the builder's factors 2 and 3, a delta of 4 under a max of 10 becomes
                    // 8, then 10 rather than 16; decreasing 0.2 gives 0.067, raised to a DeltaMin
                    // of 0.1.
                    return System.Math.Min(this.DeltaMax, this.deltaEvolution.GetIncreasedDelta(this.Delta));
                case DeltaManagerDecisionType.DecreaseDelta:
                    return System.Math.Max(this.DeltaMin, this.deltaEvolution.GetDecreasedDelta(this.Delta));
                default:
                    return this.Delta;
            }
        }
    }
}
