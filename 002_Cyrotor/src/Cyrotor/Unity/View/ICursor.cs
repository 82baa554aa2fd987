/*
 * Declares the callbacks a cursor receives. Activation takes a flag and a params array, so it may
 * get no parameters. The mouse calls take the button and an array of cursor targets. Highlight and
 * selection changes pass that array along with a list of the targets.
 */
namespace Cyrotor.Unity.View
{
    using System.Collections.Generic;

    /// <summary>
    /// The calls the cursor manager makes on its current cursor.
    /// </summary>
    public interface ICursor
    {
        void OnCursorActivate(bool activate, params object[] parameters);

        /// <summary>
        /// Click, Down, Drag and Up share one shape: a MouseButton and the CursorTarget array.
        /// </summary>
        void OnCursorClick(MouseButton mouseButton, CursorTarget[] cursorTargets);

        void OnCursorDown(MouseButton mouseButton, CursorTarget[] cursorTargets);

        void OnCursorDrag(MouseButton mouseButton, CursorTarget[] cursorTargets);

        void OnCursorEnter(CursorTarget[] cursorTargets);

        void OnCursorExit(CursorTarget[] cursorTargets);

        void OnCursorUp(MouseButton mouseButton, CursorTarget[] cursorTargets);

        /// <summary>
        /// The list is passed along with the array, so both reach the cursor in one call.
        /// </summary>
        void OnHighlightChanged(CursorTarget[] cursorTargets, List<CursorTarget> highlightedCursorTargets);

        void OnSelectionChanged(CursorTarget[] cursorTargets, List<CursorTarget> selectedCursorTargets);
    }
}
