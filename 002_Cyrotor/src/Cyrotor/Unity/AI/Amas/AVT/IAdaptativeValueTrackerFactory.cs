/*
 * Builds a tracker from its bounds, a starting value, and the delta manager that controls its
 * step.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public interface IAdaptativeValueTrackerFactory
    {
        IAdaptativeValueTracker CreateInstance(double lowerBound, double upperBound, double startValue, IDeltaManager deltaManager);
    }
}
