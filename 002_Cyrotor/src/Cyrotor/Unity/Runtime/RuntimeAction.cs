using Cyrotor.Unity.Game;

namespace Cyrotor.Unity.Runtime
{
    /// <summary>
    /// A change action compared with both runtime and game changes: it converts to
    /// RuntimeChangeAction and to the GameChangeAction of the same value.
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

        public static implicit operator GameChangeAction(RuntimeAction runtimeAction)
        {
            return (GameChangeAction)runtimeAction.action;
        }
    }
}
