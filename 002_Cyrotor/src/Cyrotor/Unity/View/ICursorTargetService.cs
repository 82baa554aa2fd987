/*
 * Declares one event per cursor action on a target. Click, Down, Drag and Up carry
 * CursorTargetMouseEventArgs, Enter and Exit carry CursorTargetEventArgs, and highlight and
 * selection changes each have their own argument type. Highlight and Select each take a single
 * CursorTarget.
 */
namespace Cyrotor.Unity.View
{
    using System;

    using Cyrotor.Unity.Framework;

    /// <summary>
    /// The cursor events on targets, and the highlight and selection of a single target.
    /// </summary>
    public interface ICursorTargetService : IService
    {
        /// <summary>
        /// The four mouse events share CursorTargetMouseEventArgs, so one handler can serve all of
        /// them.
        /// </summary>
        event EventHandler<CursorTargetMouseEventArgs> CursorTargetClick;

        event EventHandler<CursorTargetMouseEventArgs> CursorTargetDown;

        event EventHandler<CursorTargetMouseEventArgs> CursorTargetDrag;

        event EventHandler<CursorTargetEventArgs> CursorTargetEnter;

        event EventHandler<CursorTargetEventArgs> CursorTargetExit;

        event EventHandler<CursorTargetHighlightChangeEventArgs> CursorTargetHighlightChanged;

        event EventHandler<CursorTargetSelectionChangeEventArgs> CursorTargetSelectionChanged;

        event EventHandler<CursorTargetMouseEventArgs> CursorTargetUp;

        /// <summary>
        /// Takes one target, not an array.
        /// </summary>
        void Highlight(CursorTarget cursorTarget);

        void Select(CursorTarget cursorTarget);
    }
}
