/*
 * Tracks which cursor targets the mouse ray hits each update, turns changes in that set into
 * enter, exit, highlight, down, up, click, drag and selection calls, and forwards each call to the
 * targets, then the current cursor, then the manager's events. Cursors are created by type,
 * cached, and switched through ChangeCursor, which deactivates the old cursor before activating
 * the new one. A stack filled by Backup lets ChangeCursorBack restore earlier cursors with their
 * parameters. Per-button press state in cursorInfos links a down to its later drag or up. Update
 * needs the camera service bound by BindServices before it can raycast.
 */
#region Usings

using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using UnityEngine;

#endregion

namespace Cyrotor.Unity.View
{
    [Diagnostics.TagAttribute("View")]
    public class CursorManager : Manager, IService, ICursorService, ICursorTargetService
    {
        #region Delegates

        public event EventHandler<CursorChangeEventArgs> CursorChanged;

        /// <summary>
        /// Each manager event is raised after the affected targets and the current cursor have been
        /// notified, so handlers see the state those calls produced.
        /// </summary>
        public event EventHandler<CursorTargetMouseEventArgs> CursorTargetClick;

        public event EventHandler<CursorTargetMouseEventArgs> CursorTargetDown;

        public event EventHandler<CursorTargetMouseEventArgs> CursorTargetDrag;

        public event EventHandler<CursorTargetEventArgs> CursorTargetEnter;

        public event EventHandler<CursorTargetEventArgs> CursorTargetExit;

        public event EventHandler<CursorTargetHighlightChangeEventArgs> CursorTargetHighlightChanged;

        public event EventHandler<CursorTargetSelectionChangeEventArgs> CursorTargetSelectionChanged;

        public event EventHandler<CursorTargetMouseEventArgs> CursorTargetUp;

        #endregion Delegates

        /// <summary>
        /// This is the screen distance the mouse must move away from its press position before the
        /// press counts as a drag. For example, a press at (100,100) with the mouse now at
        /// (120,125) gives about 32.0, which is above 30, so the press becomes a drag.
        /// </summary>
        protected const float DragDelta = 30;

        #region Private fields

        private ICameraService cameraService;

        /// <summary>
        /// There is one entry per MouseButton, indexed by the button's integer value. Entries are
        /// structs, so they are always modified in place through the array index.
        /// </summary>
        private CursorInfo[] cursorInfos;

        /// <summary>
        /// Holds one instance per cursor type, reused on every later change to that type, so its
        /// fields and IsInitialized persist across activations.
        /// </summary>
        private Dictionary<Type, Cursor> cursors = new Dictionary<Type, Cursor>();

        /// <summary>
        /// These four lists are cleared and refilled each update rather than reallocated. The
        /// highlight and selection lists are also filled by Highlight, Select, click and up
        /// handling, and Update flushes the selection list into one event at its end.
        /// </summary>
        private List<CursorTarget> enteredTargets = new List<CursorTarget>();

        private List<CursorTarget> exitedTargets = new List<CursorTarget>();

        private List<CursorTarget> highlightedChangedTargets = new List<CursorTarget>();

        private List<CursorTarget> selectedChangedTargets = new List<CursorTarget>();

        /// <summary>
        /// Backup pushes to this stack and ChangeCursorBack pops from it. ChangeCursor pushes
        /// nothing, but activating a static cursor can pop entries.
        /// </summary>
        private Stack<Operation> stack = new Stack<Operation>();

        #endregion Private fields

        public CursorManager()
        {
            HoveredCursorTargets = new List<CursorTarget>();
            HighlightedCursorTargets = new List<CursorTarget>();
            SelectedCursorTargets = new List<CursorTarget>();

            // The array size is the number of MouseButton names, and entry i is built for button
            // value i. The enum's values must therefore run from 0 to count-1 for the indexing
            // elsewhere to match.
            int capacity = Enum.GetNames(typeof(MouseButton)).Length;
            cursorInfos = new CursorInfo[capacity];
            for (int i = 0; i < capacity; i++)
            {
                cursorInfos[i] = new CursorInfo((MouseButton)i);
            }
        }

        #region ICursorService Members

        public Cursor CurrentCursor { get; protected set; }

        public List<CursorTarget> HighlightedCursorTargets { get; protected set; }

        public List<CursorTarget> HoveredCursorTargets { get; protected set; }

        public List<CursorTarget> SelectedCursorTargets { get; protected set; }

        /// <summary>
        /// Saves only the cursor's type and its current Parameters, not the instance; restoring
        /// reuses the cached instance for that type. Nothing is pushed when no cursor is current.
        /// </summary>
        public void Backup()
        {
            if (CurrentCursor != null)
            {
                var operation = new Operation()
                                    {
                                        CursorType = CurrentCursor.GetType(),
                                        Parameters = CurrentCursor.Parameters
                                    };
                this.stack.Push(operation);

                Diagnostics.Log("Backing up cursor type '{0}' in stack of length {1}.", CurrentCursor.GetType().ToString(), this.stack.Count.ToString());
            }
        }

        #endregion ICursorService Members

        #region IManager Members

        /// <summary>
        /// The camera service must be bound before this manager registers itself, because Update
        /// builds its ray from the camera.
        /// </summary>
        public override IEnumerator BindServices()
        {
            yield return base.BindServices();

            SetLastError(0, "Waiting for service dependencies...");
            yield return this.BindService<ICameraService>(service => cameraService = service);

            Services.AddService<ICursorService>(this);
            Services.AddService<ICursorTargetService>(this);
        }

        #endregion IManager Members

        #region ICursorService Members

        /// <summary>
        /// Deactivates the current cursor and clears it. Unlike the overload taking a type, it
        /// raises no CursorChanged event and leaves the stack untouched.
        /// </summary>
        public void ChangeCursor()
        {
            if (CurrentCursor != null)
            {
                ((ICursor)CurrentCursor).OnCursorActivate(false);
                CurrentCursor = null;
            }
        }

        /// <summary>
        /// The lookup resolves the cursor first, then unwinds the stack for a static cursor,
        /// deactivates the previous cursor, activates the new one with the parameters, and finally
        /// raises CursorChanged. When the same type is requested again, the cached instance is
        /// deactivated and then reactivated.
        /// </summary>
        public void ChangeCursor(Type cursorType, params object[] parameters)
        {
            Cursor lastCursor = CurrentCursor;
            Cursor cursor = null;

            if (cursorType == null)
            {
                Diagnostics.LogWarning("Change cursor to null because cursor type is null.");
                CurrentCursor = null;
            }
            else
            {
                // A cached entry is reused as is, including a null entry left by a type that did
                // not produce a Cursor.
                if (cursors.ContainsKey(cursorType))
                {
                    cursor = cursors[cursorType];
                }
                else
                {
                    try
                    {
                        // If the type can be constructed but is not a Cursor, the "as" cast yields
                        // null, and that null is cached under the type. Later calls then hit the
                        // null entry and log the error without trying to construct again.
                        cursor = Activator.CreateInstance(cursorType) as Cursor;
                        cursors.Add(cursorType, cursor);
                    }
                    catch (Exception e)
                    {
                        Diagnostics.LogError("Exception raised while creating an instance of cursor type '{0}': {1}", cursorType, e.Message);
                    }
                }

                if (cursor == null)
                {
                    Diagnostics.LogError("Failed to retrieve or instantiate cursor type '{0}'.", cursorType);
                }
            }

            if (cursor != null)
            {
                // popback failsafe to activation
                if (cursor.IsStatic)
                {
                    int count = 0;
                    foreach (Operation o in this.stack)
                    {
                        if (o.CursorType == cursorType)
                        {
                            for (int i = 0; i < count; i++)
                            {
                                this.stack.Pop();
                            }
                            Diagnostics.Log("Popping back to static cursor type '{0}'...", o.CursorType.ToString());
                            this.stack.Pop();
                            break;
                        }
                        count++;
                    }
                }

                // deactivate last cursor
                if (lastCursor != null)
                {
                    ((ICursor)lastCursor).OnCursorActivate(false);
                }

                // Change cursor
                CurrentCursor = cursor;
                ((ICursor)CurrentCursor).OnCursorActivate(true, parameters);
                // The event is raised only after the new cursor is active, so handlers can query
                // its state.
                OnCursorChange(new CursorChangeEventArgs(CurrentCursor, lastCursor));
            }
            else
            {
                // Resolution failed, so the previous cursor is deactivated but stays as
                // CurrentCursor when the type was not null. Update then skips it because IsActive
                // is false.
                if (lastCursor != null)
                {
                    ((ICursor)lastCursor).OnCursorActivate(false);
                }
            }
        }

        /// <summary>
        /// The name is resolved with Type.GetType, throwing on failure. When that fails, the error
        /// is logged and the current cursor is left unchanged and active.
        /// </summary>
        public void ChangeCursor(StaticString cursorClass, params object[] parameters)
        {
            Type cursorType = null;

            try
            {
                cursorType = Type.GetType(cursorClass, true);
            }
            catch (Exception e)
            {
                Diagnostics.LogError("Exception raised while retrieveing the cursor type '{0}': {1}", cursorClass, e.Message);
                return;
            }

            this.ChangeCursor(cursorType, parameters);
        }

        /// <summary>
        /// Restores the most recently backed-up cursor with the parameters saved by Backup. The
        /// return value is false and nothing changes when the stack is empty.
        /// </summary>
        public bool ChangeCursorBack()
        {
            if (stack.Count > 0)
            {
                Operation operation = this.stack.Pop();
                ChangeCursor(operation.CursorType, operation.Parameters);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as the overload without arguments, except that an empty stack falls back to
        /// activating the given type. It still returns false in that case, so callers can tell
        /// which path ran.
        /// </summary>
        public bool ChangeCursorBack(Type cursorType, params object[] parameters)
        {
            if (stack.Count > 0)
            {
                Operation operation = this.stack.Pop();
                ChangeCursor(operation.CursorType, operation.Parameters);
                return true;
            }

            ChangeCursor(cursorType, parameters);
            return false;
        }

        public bool HandleCancelRequest()
        {
            if (CurrentCursor != null)
            {
                return CurrentCursor.HandleCancelRequest();
            }

            return false;
        }

        #endregion ICursorService Members

        #region ICursorTargetService Members

        /// <summary>
        /// Makes the given target the only highlighted one. Other highlighted targets get a false
        /// change, and the given target gets a true change even if it was already highlighted. Only
        /// targets that lost the highlight are reported. For example, with [A, B] highlighted,
        /// Highlight(B) reports [A] and leaves [B]; passing null clears all highlights.
        /// </summary>
        public void Highlight(CursorTarget cursorTarget)
        {
            this.highlightedChangedTargets.Clear();

            foreach (var unhighlightedCandidate in HighlightedCursorTargets)
            {
                if (unhighlightedCandidate == cursorTarget)
                {
                    continue;
                }

                unhighlightedCandidate.OnHighlightChanged(unhighlightedCandidate.Highlighted, false);
                this.highlightedChangedTargets.Add(unhighlightedCandidate);
            }

            HighlightedCursorTargets.Clear();
            if (cursorTarget != null)
            {
                HighlightedCursorTargets.Add(cursorTarget);
                cursorTarget.OnHighlightChanged(cursorTarget.Highlighted, true);
            }

            if (this.highlightedChangedTargets.Count != 0)
            {
                // OnHighlightChanged asserts that a cursor is current, so calling this with no
                // cursor and something to unhighlight trips that assert.
                this.OnHighlightChanged(this.highlightedChangedTargets.ToArray());
            }
        }

        /// <summary>
        /// Works like Highlight, but on the selection: it leaves only the given target selected and
        /// reports only the targets that were deselected. Null clears the selection.
        /// OnSelectionChanged works without a current cursor.
        /// </summary>
        public void Select(CursorTarget cursorTarget)
        {
            this.selectedChangedTargets.Clear();

            foreach (var unselectedCandidate in SelectedCursorTargets)
            {
                if (unselectedCandidate == cursorTarget)
                {
                    continue;
                }

                unselectedCandidate.OnSelectionChanged(unselectedCandidate.Selected, false);
                this.selectedChangedTargets.Add(unselectedCandidate);
            }

            SelectedCursorTargets.Clear();
            if (cursorTarget != null)
            {
                SelectedCursorTargets.Add(cursorTarget);
                cursorTarget.OnSelectionChanged(cursorTarget.Selected, true);
            }

            if (this.selectedChangedTargets.Count != 0)
            {
                this.OnSelectionChanged(this.selectedChangedTargets.ToArray());
            }
        }

        #endregion ICursorTargetService Members

        #region Protected Methods

        protected virtual void CursorDrag(MouseButton mouseButton)
        {
            // Until the threshold is crossed, this only measures the distance. The frame that
            // crosses it sets HasDrag but raises no drag; drag calls start on the next update and
            // keep going to the targets recorded at the press, not to the ones under the mouse
            // now.
            if (!this.cursorInfos[(int)mouseButton].HasDrag)
            {
                if (AgeManager.IsMouseCovered)
                {
                    return;
                }

                // The stored Vector2 becomes a Vector3 with z equal to 0, and the distance is
                // measured against the live mouse position.
                float mouseDelta = Vector3.Distance(UnityEngine.Input.mousePosition, this.cursorInfos[(int)mouseButton].MousePositionOnDown);
                if (mouseDelta > DragDelta)
                {
                    this.cursorInfos[(int)mouseButton].HasDrag = true;
                }
            }
            else
            {
                this.OnCursorDrag(mouseButton, this.cursorInfos[(int)mouseButton].HighlightedTargetsOnDown.ToArray());
            }
        }

        protected virtual void OnCursorChange(CursorChangeEventArgs e)
        {
            if (this.CursorChanged != null)
            {
                this.CursorChanged(this, e);
            }
        }

        /// <summary>
        /// Only OnCursorUp calls this, with the targets that were both pressed and released over.
        /// Selection here only adds targets, because OnCursorUp has already removed stale
        /// selections. Changed targets collect in selectedChangedTargets and are reported once at
        /// the end of Update.
        /// </summary>
        protected virtual void OnCursorClick(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            Diagnostics.Assert(CurrentCursor != null, "Cursor manager need to have a cursor to send events.");

            for (int i = 0; i < cursorTargets.Length; i++)
            {
                CursorTarget cursorTarget = cursorTargets[i];

                cursorTarget.OnCursorClick(mouseButton);

                // A target is selected only with the cursor's selection button, when it is not
                // already selected, and when the manager, cursor and target validators all accept
                // it; they are checked in that order and stop at the first refusal.
                if (mouseButton == CurrentCursor.SelectionButton)
                {
                    if (!cursorTarget.Selected && this.ValidateSelection(cursorTarget) && CurrentCursor.ValidateSelection(cursorTarget) && cursorTarget.ValidateSelection())
                    {
                        this.selectedChangedTargets.Add(cursorTarget);
                        SelectedCursorTargets.Add(cursorTarget);
                        cursorTarget.OnSelectionChanged(cursorTarget.Selected, true);
                    }
                }
            }
            ((ICursor)CurrentCursor).OnCursorClick(mouseButton, cursorTargets);

            if (this.CursorTargetClick != null)
            {
                this.CursorTargetClick(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Click, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        protected virtual void OnCursorDown(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            Diagnostics.Assert(CurrentCursor != null, "Cursor manager need to have a cursor to send events.");

            // A press while the mouse is covered is ignored entirely: no target, cursor or event
            // calls run, and no press state is recorded.
            if (AgeManager.IsMouseCovered)
            {
                return;
            }

            for (int i = 0; i < cursorTargets.Length; i++)
            {
                cursorTargets[i].OnCursorDown(mouseButton);
            }
            ((ICursor)CurrentCursor).OnCursorDown(mouseButton, cursorTargets);

            // The hovered targets and the position at the press are recorded here. CursorDrag uses
            // them to detect a drag and to address drag calls, and OnCursorUp uses them to decide
            // which targets receive a click.
            this.cursorInfos[(int)mouseButton].HighlightedTargetsOnDown.Clear();
            this.cursorInfos[(int)mouseButton].HighlightedTargetsOnDown.AddRange(cursorTargets);
            this.cursorInfos[(int)mouseButton].MousePositionOnDown = UnityEngine.Input.mousePosition;

            if (this.CursorTargetDown != null)
            {
                this.CursorTargetDown(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Down, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        protected virtual void OnCursorDrag(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            Diagnostics.Assert(CurrentCursor != null, "Cursor manager need to have a cursor to send events.");

            for (int i = 0; i < cursorTargets.Length; i++)
            {
                cursorTargets[i].OnCursorDrag(mouseButton);
            }
            ((ICursor)CurrentCursor).OnCursorDrag(mouseButton, cursorTargets);

            if (this.CursorTargetDrag != null)
            {
                this.CursorTargetDrag(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Drag, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        protected virtual void OnCursorEnter(CursorTarget[] cursorTargets)
        {
            Diagnostics.Assert(CurrentCursor != null, "Cursor manager need to have a cursor to send events.");

            for (int i = 0; i < cursorTargets.Length; i++)
            {
                cursorTargets[i].OnCursorEnter();
            }
            ((ICursor)CurrentCursor).OnCursorEnter(cursorTargets);

            if (this.CursorTargetEnter != null)
            {
                this.CursorTargetEnter(this, new CursorTargetEventArgs(cursorTargets, CursorAction.Enter));
            }
        }

        protected virtual void OnCursorExit(CursorTarget[] cursorTargets)
        {
            Diagnostics.Assert(CurrentCursor != null, "Cursor manager need to have a cursor to send events.");

            for (int i = 0; i < cursorTargets.Length; i++)
            {
                cursorTargets[i].OnCursorExit();
            }
            ((ICursor)CurrentCursor).OnCursorExit(cursorTargets);

            if (this.CursorTargetExit != null)
            {
                this.CursorTargetExit(this, new CursorTargetEventArgs(cursorTargets, CursorAction.Exit));
            }
        }

        protected virtual void OnCursorUp(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            Diagnostics.Assert(CurrentCursor != null, "Cursor manager need to have a cursor to send events.");

            // A release over covered space is ignored unless a drag is under way, so a drag can
            // end anywhere.
            if (!this.cursorInfos[(int)mouseButton].HasDrag && AgeManager.IsMouseCovered)
            {
                return;
            }

            for (int i = 0; i < cursorTargets.Length; i++)
            {
                cursorTargets[i].OnCursorUp(mouseButton);
            }
            ((ICursor)CurrentCursor).OnCursorUp(mouseButton, cursorTargets);

            // A release without a drag counts as a click. Any release, dragged or not, resets the
            // press state afterwards.
            if (!this.cursorInfos[(int)mouseButton].HasDrag)
            {
                // With the selection button, any selected target that is not under the mouse at
                // the release is deselected. The loop runs backwards because it removes items from
                // the list it walks.
                if (mouseButton == CurrentCursor.SelectionButton)
                {
                    // deselect the previous selection if necessary
                    for (int i = SelectedCursorTargets.Count - 1; i >= 0; i--)
                    {
                        CursorTarget cursorTarget = SelectedCursorTargets[i];
                        Diagnostics.Assert(cursorTarget.Selected, "Cursor target must be selected if it is in selectedCursorTargets list.");

                        bool hasBeenSelected = Array.Exists(cursorTargets,
                                                            item => item == cursorTarget);
                        if (hasBeenSelected == false)
                        {
                            this.selectedChangedTargets.Add(cursorTarget);
                            SelectedCursorTargets.Remove(cursorTarget);
                            cursorTarget.OnSelectionChanged(cursorTarget.Selected, false);
                        }
                    }
                }

                // This edits the stored press list in place, keeping only targets that are under
                // the mouse at both press and release. For example, a press over [A, B] and a
                // release over [B, C] sends the click only to [B].
                List<CursorTarget> down = this.cursorInfos[(int)mouseButton].HighlightedTargetsOnDown;
                for (int i = down.Count - 1; i >= 0; i--)
                {
                    CursorTarget cursorTarget = down[i];
                    bool elementFound = Array.Exists(cursorTargets,
                                                     item => item == cursorTarget);
                    if (elementFound == false)
                    {
                        down.Remove(cursorTarget);
                    }
                }
                this.OnCursorClick(mouseButton, down.ToArray());
            }

            // Both fields are reset for every release that gets past the covered check, so the
            // next press starts fresh.
            this.cursorInfos[(int)mouseButton].HasDrag = false;
            this.cursorInfos[(int)mouseButton].HighlightedTargetsOnDown.Clear();

            if (this.CursorTargetUp != null)
            {
                this.CursorTargetUp(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Up, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        /// <summary>
        /// Receives only the targets whose highlight changed, together with the complete current
        /// highlight list.
        /// </summary>
        protected virtual void OnHighlightChanged(CursorTarget[] cursorTargets)
        {
            Diagnostics.Assert(CurrentCursor != null, "Cursor manager need to have a cursor to send events.");

            ((ICursor)CurrentCursor).OnHighlightChanged(cursorTargets, HighlightedCursorTargets);

            if (this.CursorTargetHighlightChanged != null)
            {
                this.CursorTargetHighlightChanged(this, new CursorTargetHighlightChangeEventArgs(cursorTargets, HighlightedCursorTargets));
            }
        }

        protected virtual void OnSelectionChanged(CursorTarget[] cursorTargets)
        {
            // Unlike the other handlers, this one tolerates having no current cursor, because
            // Select can run before any cursor is set.
            if (CurrentCursor != null)
            {
                ((ICursor)CurrentCursor).OnSelectionChanged(cursorTargets, SelectedCursorTargets);
            }

            if (this.CursorTargetSelectionChanged != null)
            {
                this.CursorTargetSelectionChanged(this, new CursorTargetSelectionChangeEventArgs(cursorTargets, SelectedCursorTargets));
            }
        }

        /// <summary>
        /// Each update runs these steps in order: hover diffing, unhighlighting exits, highlighting
        /// entries, button down and up, drag, then batched exit, enter, highlight and selection
        /// notifications. As a result, a target entered in the same update receives Down before
        /// Enter. Nothing runs without an active cursor, and when the mouse is covered only
        /// LateUpdate runs.
        /// </summary>
        protected virtual void Update()
        {
            if (CurrentCursor == null || !CurrentCursor.IsActive)
            {
                return;
            }

            if (!AgeManager.IsMouseCovered)
            {
                this.highlightedChangedTargets.Clear();
                this.selectedChangedTargets.Clear();
                this.exitedTargets.Clear();
                this.enteredTargets.Clear();

                // The ray starts at the camera through the mouse pixel and extends without limit.
                // Colliders off the cursor's LayerMask are ignored.
                var ray = cameraService.Camera.ScreenPointToRay(UnityEngine.Input.mousePosition);
                RaycastHit[] raycastHits = null;
                if (!AgeManager.IsMouseCovered)
                {
                    if (CurrentCursor.TraverseAll)
                    {
                        raycastHits = Physics.RaycastAll(ray,
                                                         Mathf.Infinity,
                                                         CurrentCursor.LayerMask);
                    }
                    else
                    {
                        RaycastHit hit;
                        if (Physics.Raycast(ray,
                                            out hit,
                                            Mathf.Infinity,
                                            CurrentCursor.LayerMask))
                        {
                            raycastHits = new[] { hit };
                        }
                    }
                }

                // first identify exited targets
                for (int index = 0; index < HoveredCursorTargets.Count; index++)
                {
                    CursorTarget candidate = HoveredCursorTargets[index];
                    bool stillInside = false;

                    // A null raycastHits means nothing was hit, so every hovered target is treated
                    // as exited.
                    for (int i = 0; raycastHits != null && i < raycastHits.Length; i++)
                    {
                        if (raycastHits[i].collider.gameObject.GetComponent<CursorTarget>() == candidate)
                        {
                            stillInside = true;
                            break;
                        }
                    }

                    if (!stillInside)
                    {
                        exitedTargets.Add(candidate);
                        HoveredCursorTargets.Remove(candidate);
                        // Removing the current item shifts the rest down by one, so the index
                        // steps back so the next item is not skipped.
                        index--;
                    }
                }

                // then identify new entered targets
                for (int i = 0; raycastHits != null && i < raycastHits.Length; i++)
                {
                    RaycastHit raycastHit = raycastHits[i];
                    CursorTarget cursorTarget = raycastHit.collider.gameObject.GetComponent<CursorTarget>();

                    // Colliders without a CursorTarget component are ignored, so they never become
                    // hovered.
                    if (cursorTarget == null)
                    {
                        continue;
                    }

                    if (!HoveredCursorTargets.Contains(cursorTarget))
                    {
                        enteredTargets.Add(cursorTarget);
                        HoveredCursorTargets.Add(cursorTarget);
                    }
                }

                // unhighlight exited targets
                for (int index = 0; index < exitedTargets.Count; index++)
                {
                    CursorTarget cursorTarget = exitedTargets[index];
                    // Only exited targets that this manager had highlighted are unhighlighted and
                    // reported.
                    if (HighlightedCursorTargets.Contains(cursorTarget))
                    {
                        Diagnostics.Assert(cursorTarget.Highlighted, "Cursor target must be highlighted if it is in highlightedCursorTargets list.");

                        cursorTarget.OnHighlightChanged(cursorTarget.Highlighted, false);
                        this.highlightedChangedTargets.Add(cursorTarget);
                        HighlightedCursorTargets.Remove(cursorTarget);
                    }
                }

                // highlight entered targets
                for (int index = 0; index < enteredTargets.Count; index++)
                {
                    CursorTarget cursorTarget = enteredTargets[index];
                    // A newly entered target is highlighted only when it is not already
                    // highlighted and the manager, cursor and target validators all accept it,
                    // checked in that order.
                    if (!cursorTarget.Highlighted && this.ValidateHighlight(cursorTarget) && CurrentCursor.ValidateHighlight(cursorTarget) && cursorTarget.ValidateHighlight())
                    {
                        cursorTarget.OnHighlightChanged(cursorTarget.Highlighted, true);
                        this.highlightedChangedTargets.Add(cursorTarget);
                        HighlightedCursorTargets.Add(cursorTarget);
                    }
                }

                // Down and up for one button are mutually exclusive within an update, while
                // different buttons are handled independently.
                if (UnityEngine.Input.GetMouseButtonDown(0))
                {
                    OnCursorDown(MouseButton.Left, HoveredCursorTargets.ToArray());
                }
                else if (UnityEngine.Input.GetMouseButtonUp(0))
                {
                    OnCursorUp(MouseButton.Left, HoveredCursorTargets.ToArray());
                }

                if (UnityEngine.Input.GetMouseButtonDown(1))
                {
                    OnCursorDown(MouseButton.Right, HoveredCursorTargets.ToArray());
                }
                else if (UnityEngine.Input.GetMouseButtonUp(1))
                {
                    OnCursorUp(MouseButton.Right, HoveredCursorTargets.ToArray());
                }

                if (UnityEngine.Input.GetMouseButtonDown(2))
                {
                    OnCursorDown(MouseButton.Middle, HoveredCursorTargets.ToArray());
                }
                else if (UnityEngine.Input.GetMouseButtonUp(2))
                {
                    OnCursorUp(MouseButton.Middle, HoveredCursorTargets.ToArray());
                }

                // Only one button advances its drag each update; left wins over right, and right
                // wins over middle.
                if (UnityEngine.Input.GetMouseButton(0))
                {
                    CursorDrag(MouseButton.Left);
                }
                else if (UnityEngine.Input.GetMouseButton(1))
                {
                    CursorDrag(MouseButton.Right);
                }
                else if (UnityEngine.Input.GetMouseButton(2))
                {
                    CursorDrag(MouseButton.Middle);
                }

                // The notifications batched during this update are raised here, after all input
                // handling. This includes selection changes made by click and release handling.
                if (exitedTargets.Count > 0)
                {
                    OnCursorExit(exitedTargets.ToArray());
                }

                if (enteredTargets.Count > 0)
                {
                    OnCursorEnter(enteredTargets.ToArray());
                }

                if (highlightedChangedTargets.Count > 0)
                {
                    this.OnHighlightChanged(highlightedChangedTargets.ToArray());
                }

                if (selectedChangedTargets.Count > 0)
                {
                    this.OnSelectionChanged(selectedChangedTargets.ToArray());
                }
            }

            // This runs whenever the cursor is active, even when the mouse was covered and the
            // input above was skipped.
            CurrentCursor.LateUpdate();
        }

        /// <summary>
        /// This always accepts. Subclasses can override it to veto highlighting before the cursor
        /// and target checks run.
        /// </summary>
        protected virtual bool ValidateHighlight(CursorTarget cursorTarget)
        {
            return true;
        }

        protected virtual bool ValidateSelection(CursorTarget cursorTarget)
        {
            return true;
        }

        #endregion Protected Methods

        /// <summary>
        /// A backup entry pairs a cursor type with the parameters to pass when it is reactivated.
        /// </summary>
        private class Operation
        {
            public Type CursorType;

            public object[] Parameters;
        }
    }
}
