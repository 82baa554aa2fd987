namespace Cyrotor.Unity.AI.Amas.AVT
{
    /// <summary>
    /// Moves a bounded value by the delta of its delta manager in the direction of each feedback.
    /// The delta manager is told whether the move keeps (Direct) or reverses (Indirect) the last one.
    /// </summary>
    public class AdaptativeValueTracker : IAdvancedAdaptativeValueTracker
    {
        /// <summary>
        /// Sign of the last move, 0 before the first one.
        /// </summary>
        private int lastSign;

        public AdaptativeValueTracker(double lowerBound, double upperBound, double startValue, IDeltaManager deltaManager)
        {
            this.LowerBound = lowerBound;
            this.UpperBound = upperBound;
            this.Value = startValue;
            this.DeltaManager = deltaManager;
        }

        public IAdvancedAdaptativeValueTracker AdvancedAdaptativeValueTracker
        {
            get { return this; }
        }

        public double Criticity { get; set; }

        public IDeltaManager DeltaManager { get; private set; }

        public double LowerBound { get; set; }

        public double UpperBound { get; set; }

        public double Value { get; set; }

        public void AdjustValue(AdaptativeValueTrackerFeedback feedback)
        {
            int sign = AdaptativeValueTracker.GetSign(feedback);
            this.DeltaManager.AdjustDelta(this.GetDirection(sign));
            this.Value = this.Move(sign, this.DeltaManager.Delta);
            if (sign != 0)
            {
                this.lastSign = sign;
            }
        }

        public double GetValueIf(AdaptativeValueTrackerFeedback feedback)
        {
            int sign = AdaptativeValueTracker.GetSign(feedback);
            return this.Move(sign, this.DeltaManager.AdvancedDeltaManager.GetDeltaIf(this.GetDirection(sign)));
        }

        private static int GetSign(AdaptativeValueTrackerFeedback feedback)
        {
            switch (feedback)
            {
                case AdaptativeValueTrackerFeedback.Greater:
                    return 1;
                case AdaptativeValueTrackerFeedback.Lower:
                    return -1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// None for Good, null for the first move.
        /// </summary>
        private DeltaManagerDirection? GetDirection(int sign)
        {
            if (sign == 0)
            {
                return DeltaManagerDirection.None;
            }

            if (this.lastSign == 0)
            {
                return null;
            }

            return sign == this.lastSign ? DeltaManagerDirection.Direct : DeltaManagerDirection.Indirect;
        }

        private double Move(int sign, double delta)
        {
            return System.Math.Max(this.LowerBound, System.Math.Min(this.UpperBound, this.Value + sign * delta));
        }
    }
}
