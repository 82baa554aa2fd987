/*
 * Defines the base cursor mode that the cursor manager drives through the ICursor interface. Each
 * explicit interface method forwards to a protected virtual hook, and each hook raises the
 * matching public event; mouse events also carry the mouse position read at that moment.
 * Activation stores the parameters, runs the one-time initialization hook on the first activation,
 * then sets IsActive. Subclasses tune behavior by overriding the hooks and validation methods and
 * by setting the protected-set properties LayerMask, SelectionButton, IsStatic and TraverseAll.
 * The manager reads those properties when it raycasts, selects and unwinds its backup stack.
 */
#region Usings

using System;
using Cyrotor.Unity.Framework;
using UnityEngine;

#endregion

namespace Cyrotor.Unity.View
{
    [Diagnostics.TagAttribute("View")]
    public class Cursor : ICursor
    {
        #region Events

        public event EventHandler<CursorActivateEventArgs> Activate;

        public event EventHandler<CursorTargetMouseEventArgs> Click;

        public event EventHandler<CursorTargetMouseEventArgs> Down;

        public event EventHandler<CursorTargetMouseEventArgs> Drag;

        public event EventHandler<CursorTargetEventArgs> Enter;

        public event EventHandler<CursorTargetEventArgs> Exit;

        public event EventHandler<CursorTargetMouseEventArgs> Up;

        public event EventHandler<CursorTargetHighlightChangeEventArgs> HighlightChanged;

        public event EventHandler<CursorTargetSelectionChangeEventArgs> SelectionChanged;

        #endregion Events

        public Cursor()
        {
            // These are defaults only; a subclass constructor runs after this one and can
            // overwrite any of them through the protected setters.
            LayerMask = 1 << UnityEngine.LayerMask.NameToLayer("Everything");
            SelectionButton = MouseButton.Left;
            IsStatic = false;
            TraverseAll = false;
        }

        #region ICursor Members

        /// <summary>
        /// Parameters is replaced on every call, deactivation included. The manager deactivates
        /// with no arguments, so Parameters then becomes an empty array, and a later Backup would
        /// save that empty array. Initialization runs once, on the first activation only, and
        /// before the activation hook, so overrides of OnCursorActivate can rely on it. A
        /// deactivation that comes before any activation does not initialize.
        /// </summary>
        void ICursor.OnCursorActivate(bool activate, params object[] parameters)
        {
            Parameters = parameters;

            if (!IsInitialized && activate)
            {
                OnCursorInitialize();
                IsInitialized = true;
            }

            OnCursorActivate(activate, parameters);
        }

        void ICursor.OnCursorClick(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            OnCursorClick(mouseButton, cursorTargets);
        }

        void ICursor.OnCursorDown(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            OnCursorDown(mouseButton, cursorTargets);
        }

        void ICursor.OnCursorDrag(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            OnCursorDrag(mouseButton, cursorTargets);
        }

        void ICursor.OnCursorEnter(CursorTarget[] cursorTargets)
        {
            OnCursorEnter(cursorTargets);
        }

        void ICursor.OnCursorExit(CursorTarget[] cursorTargets)
        {
            OnCursorExit(cursorTargets);
        }

        void ICursor.OnCursorUp(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            OnCursorUp(mouseButton, cursorTargets);
        }

        void ICursor.OnHighlightChanged(CursorTarget[] cursorTargets, System.Collections.Generic.List<CursorTarget> highlightedCursorTarget)
        {
            OnHighlightChanged(cursorTargets, highlightedCursorTarget);
        }

        void ICursor.OnSelectionChanged(CursorTarget[] cursorTargets, System.Collections.Generic.List<CursorTarget> selectedCursorTarget)
        {
            OnSelectionChanged(cursorTargets, selectedCursorTarget);
        }

        #endregion ICursor Members

        #region Public Properties

        /// <summary>
        /// Only the base OnCursorActivate sets this. An override that skips base leaves it
        /// unchanged, and the manager's Update returns early while it is false.
        /// </summary>
        public bool IsActive { get; private set; }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// When the manager activates a static cursor, it pops its backup stack down to and
        /// including the newest backup of the same type.
        /// </summary>
        public bool IsStatic { get; protected set; }

        /// <summary>
        /// Passed to the manager's raycasts as the layer mask, so only colliders on these layers
        /// can be hovered.
        /// </summary>
        public int LayerMask { get; protected set; }

        public object[] Parameters { get; private set; }

        /// <summary>
        /// Only a click with this button adds targets to the selection, and only a release of this
        /// button clears selected targets that are no longer under the mouse.
        /// </summary>
        public MouseButton SelectionButton { get; protected set; }

        /// <summary>
        /// When true, the manager hovers every collider along the ray; when false, it hovers only
        /// the nearest hit.
        /// </summary>
        public bool TraverseAll { get; protected set; }

        #endregion Public Properties

        #region Public Virtual methods

        /// <summary>
        /// The manager's HandleCancelRequest returns this value unchanged; false reports that the
        /// cursor did not handle the request.
        /// </summary>
        public virtual bool HandleCancelRequest()
        {
            return false;
        }

        /// <summary>
        /// The manager calls this at the end of every Update in which this cursor is current and
        /// active, even when the mouse is covered and no input was processed.
        /// </summary>
        public virtual void LateUpdate()
        {
        }

        /// <summary>
        /// This is one of three checks (manager, cursor, target) that must all pass before the
        /// manager highlights a newly entered target.
        /// </summary>
        public virtual bool ValidateHighlight(CursorTarget cursorTarget)
        {
            return true;
        }

        /// <summary>
        /// This is one of three checks (manager, cursor, target) that must all pass before the
        /// manager adds a clicked target to the selection.
        /// </summary>
        public virtual bool ValidateSelection(CursorTarget cursorTarget)
        {
            return true;
        }

        #endregion Public Virtual methods

        #region Protected Virtual Methods

        protected virtual void OnCursorInitialize()
        {
        }

        /// <summary>
        /// Overrides should call base, otherwise IsActive stays stale and the Activate event is not
        /// raised.
        /// </summary>
        protected virtual void OnCursorActivate(bool activate, params object[] parameters)
        {
            IsActive = activate;

            if (Activate != null)
            {
                Activate(this, new CursorActivateEventArgs(activate));
            }
        }

        /// <summary>
        /// The position is read from Input when the event is raised, so it reflects the mouse at
        /// dispatch time rather than at the press.
        /// </summary>
        protected virtual void OnCursorClick(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            if (Click != null)
            {
                Click(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Click, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        protected virtual void OnCursorDown(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            if (Down != null)
            {
                Down(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Down, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        protected virtual void OnCursorDrag(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            if (Drag != null)
            {
                Drag(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Drag, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        protected virtual void OnCursorEnter(CursorTarget[] cursorTargets)
        {
            if (Enter != null)
            {
                Enter(this, new CursorTargetEventArgs(cursorTargets, CursorAction.Enter));
            }
        }

        protected virtual void OnCursorExit(CursorTarget[] cursorTargets)
        {
            if (Exit != null)
            {
                Exit(this, new CursorTargetEventArgs(cursorTargets, CursorAction.Exit));
            }
        }

        protected virtual void OnCursorUp(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            if (Up != null)
            {
                Up(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Up, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        protected virtual void OnHighlightChanged(CursorTarget[] cursorTargets, System.Collections.Generic.List<CursorTarget> highlightedCursorTarget)
        {
            if (HighlightChanged != null)
            {
                HighlightChanged(this, new CursorTargetHighlightChangeEventArgs(cursorTargets, highlightedCursorTarget));
            }
        }

        protected virtual void OnSelectionChanged(CursorTarget[] cursorTargets, System.Collections.Generic.List<CursorTarget> selectedCursorTarget)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new CursorTargetSelectionChangeEventArgs(cursorTargets, selectedCursorTarget));
            }
        }

        #endregion Protected Virtual Methods
    }
}
