/*
 * Carries the new active state, true on activation and false on deactivation, for a cursor's
 * Activate event.
 */
#region Usings

using System;

#endregion

namespace Cyrotor.Unity.View
{
    public class CursorActivateEventArgs : EventArgs
    {
        public CursorActivateEventArgs(bool active)
        {
            Active = active;
        }

        #region Public Properties

        public bool Active { get; private set; }

        #endregion Public Properties
    }
}
