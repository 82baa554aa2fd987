/*
 * Base event payload that pairs a cursor action with the targets it concerns; CursorTarget passes
 * a one-element array holding itself.
 */
namespace Cyrotor.Unity.View
{
    using System;

    public class CursorTargetEventArgs : EventArgs
    {
        public CursorTargetEventArgs(CursorTarget[] cursorTargets, CursorAction cursorAction)
        {
            this.CursorTargets = cursorTargets;
            this.CursorAction = cursorAction;
        }

        public CursorTarget[] CursorTargets { get; protected set; }

        public CursorAction CursorAction { get; protected set; }
    }
}
