/*
 * Looks up AI parameters and prerequisites for an element, using the Try pattern with out arrays.
 */
using Cyrotor.Unity.Simulation.Advanced;

namespace Cyrotor.Unity.AI
{
    public interface IAIEvaluationHelper<T>
    {
        bool TryGetAIParameters(T element, out IAIParameter[] aiParameters);

        bool TryGetAIPrerequisites(T element, out Prerequisite[] aiPrerequisites);
    }
}
