namespace Cyrotor.Unity.View.Mapping
{
    using Cyrotor.Unity.Simulation.Advanced;

    /// <summary>
    /// What a mapping add-in reads from the traversal: the context its expressions evaluate in.
    /// </summary>
    public interface ISimulationObjectTraversal
    {
        InterpreterContext InterpreterContext { get; }
    }
}
