/*
 * Scales a delta geometrically: an increase multiplies by IncreaseFactor, a decrease divides by
 * DecreaseFactor, with no clamping; DeltaManager bounds the results and uses IncreaseFactor as its
 * logarithm base.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    /// <summary>
    /// Multiplies the delta by IncreaseFactor and divides it by DecreaseFactor.
    /// </summary>
    public class GeometricDeltaEvolution : IGeometricDeltaEvolution
    {
        public GeometricDeltaEvolution(double increaseFactor, double decreaseFactor)
        {
            this.IncreaseFactor = increaseFactor;
            this.DecreaseFactor = decreaseFactor;
        }

        public double DecreaseFactor { get; private set; }

        public double IncreaseFactor { get; private set; }

        public double GetDecreasedDelta(double delta)
        {
            // A factor of 3 turns 0.9 into 0.3.
            return delta / this.DecreaseFactor;
        }

        public double GetIncreasedDelta(double delta)
        {
            return delta * this.IncreaseFactor;
        }
    }
}
