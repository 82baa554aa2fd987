namespace Cyrotor.Unity.Runtime
{
    /// <summary>
    /// A change action compared with runtime changes: it converts to RuntimeChangeAction.
    /// </summary>
    public struct RuntimeAction
    {
        public static readonly RuntimeAction Created = new RuntimeAction(RuntimeChangeAction.Created);

        private readonly RuntimeChangeAction action;

        private RuntimeAction(RuntimeChangeAction action)
        {
            this.action = action;
        }

        public static implicit operator RuntimeChangeAction(RuntimeAction runtimeAction)
        {
            return runtimeAction.action;
        }
    }
}
