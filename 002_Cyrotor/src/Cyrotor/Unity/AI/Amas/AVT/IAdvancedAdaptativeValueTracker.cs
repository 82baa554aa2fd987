/*
 * Writable form of a tracker, exposing its bounds and delta manager.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public interface IAdvancedAdaptativeValueTracker : IAdaptativeValueTracker
    {
        double LowerBound { get; set; }

        double UpperBound { get; set; }

        /// <summary>
        /// Redeclares Value and Criticity with setters, hiding the read-only base members.
        /// </summary>
        double Value { get; set; }

        double Criticity { get; set; }

        IDeltaManager DeltaManager { get; }

        /// <summary>
        /// Counterpart of AdjustValue that returns a value for the given feedback.
        /// </summary>
        double GetValueIf(AdaptativeValueTrackerFeedback feedback);
    }
}
