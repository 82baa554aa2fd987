namespace Cyrotor.Unity.AI.Amas.AVT
{
    /// <summary>
    /// Builds a tracker over [lowerBound, upperBound] that starts at lowerBound, with a delta that
    /// starts at delta, doubles while moves keep their direction and is divided by three on each
    /// reversal, within [deltaMin, upperBound - lowerBound].
    /// </summary>
    public class AdaptativeValueTrackerBuilder
    {
        private readonly IAdaptativeValueTrackerFactory adaptativeValueTrackerFactory = new AdaptativeValueTrackerFactory();

        public IAdaptativeValueTracker Build(double lowerBound, double upperBound, double deltaMin, double delta)
        {
            var deltaManager = new DeltaManager(new DeltaManagerDecision(), new GeometricDeltaEvolution(2.0, 3.0));
            deltaManager.Reconfigure(deltaMin, (decimal)(upperBound - lowerBound));
            deltaManager.Delta = delta;
            return this.adaptativeValueTrackerFactory.CreateInstance(lowerBound, upperBound, lowerBound, deltaManager);
        }
    }
}
