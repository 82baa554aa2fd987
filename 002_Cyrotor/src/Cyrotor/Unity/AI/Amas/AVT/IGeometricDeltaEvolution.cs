/*
 * Delta evolution that exposes separate increase and decrease factors.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public interface IGeometricDeltaEvolution : IDeltaEvolution
    {
        double IncreaseFactor { get; }

        double DecreaseFactor { get; }
    }
}
