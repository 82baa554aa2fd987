/*
 * Event data pairing a Runtime with a RuntimeChangeAction, both fixed at construction.
 */
using System;

namespace Cyrotor.Unity.Runtime
{
    public class RuntimeChangeEventArgs : EventArgs
    {
        #region Constructor

        public RuntimeChangeEventArgs(RuntimeChangeAction action, Runtime runtime)
        {
            this.Action = action;
            this.Runtime = runtime;
        }

        #endregion Constructor

        public RuntimeChangeAction Action
        {
            get;
            private set;
        }
        public Runtime Runtime
        {
            get;
            private set;
        }
    }
}
