/*
 * Feedback for a tracker: the value should be greater or lower, or it is good.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public enum AdaptativeValueTrackerFeedback
    {
        Greater,
        Lower,
        Good
    }
}
