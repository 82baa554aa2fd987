namespace Cyrotor.Unity.Runtime
{
    /// <summary>
    /// What happened to the runtime; Created is 0, as GameChangeAction.Created is.
    /// </summary>
    public enum RuntimeChangeAction
    {
        Created
    }
}
