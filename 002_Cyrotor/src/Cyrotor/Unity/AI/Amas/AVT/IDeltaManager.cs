/*
 * Holds the current delta and changes it by a direction, which may be null.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public interface IDeltaManager
    {
        double Delta { get; }

        IAdvancedDeltaManager AdvancedDeltaManager { get; }

        void AdjustDelta(DeltaManagerDirection? direction);
    }
}
