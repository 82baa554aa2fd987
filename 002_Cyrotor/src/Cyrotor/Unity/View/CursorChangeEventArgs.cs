/*
 * Carries the cursor the manager just made current and the cursor it replaced, which is null when
 * no cursor was current.
 */
#region Usings

using System;

#endregion

namespace Cyrotor.Unity.View
{
    public class CursorChangeEventArgs : EventArgs
    {
        public CursorChangeEventArgs(Cursor currentCursor, Cursor lastCursor)
        {
            CurrentCursor = currentCursor;
            LastCursor = lastCursor;
        }

        public Cursor CurrentCursor { get; private set; }

        public Cursor LastCursor { get; private set; }
    }
}
