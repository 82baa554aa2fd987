namespace Cyrotor.Unity.Runtime
{
    /// <summary>
    /// Kind of a runtime module, read from its Type attribute.
    /// </summary>
    public enum RuntimeModuleType
    {
        Standalone
    }
}
