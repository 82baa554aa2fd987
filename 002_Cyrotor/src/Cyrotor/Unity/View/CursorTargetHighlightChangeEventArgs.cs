/*
 * Highlight-change payload that sets the action to HighlightChanged and adds the list of
 * highlighted targets next to the affected ones; CursorTarget itself raises the plain base type.
 */
namespace Cyrotor.Unity.View
{
    using System.Collections.Generic;

    public class CursorTargetHighlightChangeEventArgs : CursorTargetEventArgs
    {
        public CursorTargetHighlightChangeEventArgs(CursorTarget[] cursorTargets, List<CursorTarget> highlightedCursorTargets)
            : base(cursorTargets, global::CursorAction.HighlightChanged)
        {
            this.HighlightedCursorTargets = highlightedCursorTargets;
        }

        public List<CursorTarget> HighlightedCursorTargets { get; protected set; }
    }
}
