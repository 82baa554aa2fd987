/*
 * Creates AdaptativeValueTracker instances behind the factory interface, passing bounds, start
 * value and delta manager straight to the constructor.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    /// <summary>
    /// Hands out AdaptativeValueTracker instances.
    /// </summary>
    public class AdaptativeValueTrackerFactory : IAdaptativeValueTrackerFactory
    {
        public IAdaptativeValueTracker CreateInstance(double lowerBound, double upperBound, double startValue, IDeltaManager deltaManager)
        {
            return new AdaptativeValueTracker(lowerBound, upperBound, startValue, deltaManager);
        }
    }
}
