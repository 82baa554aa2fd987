/*
 * A named parameter whose float value is computed from an interpreter context.
 */
using Cyrotor.Unity.Simulation.Advanced;

namespace Cyrotor.Unity.AI
{
    public interface IAIParameter
    {
        StaticString Name { get; }

        float GetValue(InterpreterContext interpreterContext);
    }
}
