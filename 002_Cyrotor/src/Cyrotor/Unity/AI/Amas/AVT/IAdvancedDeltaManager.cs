/*
 * Writable form of a delta manager, with limits, a geometric step counter and reset.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public interface IAdvancedDeltaManager : IDeltaManager
    {
        double Delta { get; set; }

        double DeltaMin { get; set; }

        double DeltaMax { get; set; }

        int GeometricStepNumber { get; set; }

        int NumberOfGeometricSteps { get; }

        double GetDeltaIf(DeltaManagerDirection? direction);

        /// <summary>
        /// range is a decimal, while the other quantities here are doubles.
        /// </summary>
        void Reconfigure(double deltaMin, decimal range);

        void ResetState();
    }
}
