/*
 * Read-only view of a tracked value and its criticity, changed through AdjustValue.
 * AdvancedAdaptativeValueTracker gives access to the writable bounds and delta manager.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public interface IAdaptativeValueTracker
    {
        double Criticity { get; }

        double Value { get; }

        IAdvancedAdaptativeValueTracker AdvancedAdaptativeValueTracker { get; }

        void AdjustValue(AdaptativeValueTrackerFeedback feedback);
    }
}
