/*
 * Selection-change payload that sets the action to SelectionChanged and adds the list of selected
 * targets next to the affected ones; CursorTarget itself raises the plain base type.
 */
namespace Cyrotor.Unity.View
{
    using System.Collections.Generic;

    public class CursorTargetSelectionChangeEventArgs : CursorTargetEventArgs
    {
        public CursorTargetSelectionChangeEventArgs(CursorTarget[] cursorTargets, List<CursorTarget> selectedCursorTargets)
            : base(cursorTargets, global::CursorAction.SelectionChanged)
        {
            this.SelectedCursorTargets = selectedCursorTargets;
        }

        public List<CursorTarget> SelectedCursorTargets { get; protected set; }
    }
}
