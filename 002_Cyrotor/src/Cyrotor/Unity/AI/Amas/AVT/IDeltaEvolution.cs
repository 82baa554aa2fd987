/*
 * Computes a larger or smaller delta from the current delta.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public interface IDeltaEvolution
    {
        double GetIncreasedDelta(double delta);

        double GetDecreasedDelta(double delta);
    }
}
