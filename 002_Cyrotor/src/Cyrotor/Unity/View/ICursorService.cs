/*
 * Declares the current cursor, the CursorChanged event and three CursorTarget lists. ChangeCursor
 * picks a cursor by Type or by StaticString class, with optional parameters. Backup, the
 * ChangeCursorBack overloads and HandleCancelRequest make up the rest, and both ChangeCursorBack
 * overloads and HandleCancelRequest return a bool.
 */
namespace Cyrotor.Unity.View
{
    using System;
    using System.Collections.Generic;

    using Cyrotor.Unity.Framework;

    /// <summary>
    /// The current cursor mode, its backup stack, and the hovered, highlighted and selected targets.
    /// </summary>
    public interface ICursorService : IService
    {
        event EventHandler<CursorChangeEventArgs> CursorChanged;

        /// <summary>
        /// Cursor here is the type of this namespace, matched by name inside Cyrotor.Unity.View.
        /// </summary>
        Cursor CurrentCursor { get; }

        List<CursorTarget> HighlightedCursorTargets { get; }

        List<CursorTarget> HoveredCursorTargets { get; }

        List<CursorTarget> SelectedCursorTargets { get; }

        void Backup();

        void ChangeCursor();

        void ChangeCursor(Type cursorType, params object[] parameters);

        void ChangeCursor(StaticString cursorClass, params object[] parameters);

        bool ChangeCursorBack();

        /// <summary>
        /// Takes the same type and parameters as ChangeCursor, but returns a bool where
        /// ChangeCursor returns nothing.
        /// </summary>
        bool ChangeCursorBack(Type cursorType, params object[] parameters);

        bool HandleCancelRequest();
    }
}
