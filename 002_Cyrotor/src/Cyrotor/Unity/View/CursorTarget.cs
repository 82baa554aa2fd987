/*
 * A component that turns cursor notifications into C# events and shows or hides a tooltip. The
 * OnCursor*, OnHighlightChanged and OnSelectionChanged methods are protected internal, so they can
 * be called from within the assembly or from subclasses. Each of them raises its event with a
 * target array holding only this instance. Enter shows the tooltip and Exit hides it, but only
 * when a subclass overrides TooltipClass to return a non-empty value. Start checks that the game
 * object carries a Collider.
 */
namespace Cyrotor.Unity.View
{
    using System;
    using System.Collections.Generic;

    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Gui;

    using UnityEngine;

    [Diagnostics.TagAttribute("View")]
    public class CursorTarget : Cyrotor.Unity.Framework.Behaviour
    {
        /// <summary>
        /// Fetched in the constructor. If it is still null, OnShowTooltip and OnHideTooltip retry
        /// the lookup before they use it.
        /// </summary>
        private IGuiTooltipService tooltipService = null;

        public CursorTarget()
        {
            this.Highlighted = false;
            this.Selected = false;

            this.tooltipService = Cyrotor.Unity.Framework.Services.GetService<IGuiTooltipService>();
        }

        public event EventHandler<CursorTargetMouseEventArgs> Click;

        public event EventHandler<CursorTargetMouseEventArgs> Down;

        public event EventHandler<CursorTargetMouseEventArgs> Drag;

        public event EventHandler<CursorTargetEventArgs> Enter;

        public event EventHandler<CursorTargetEventArgs> Exit;

        public event EventHandler<CursorTargetMouseEventArgs> Up;

        public event EventHandler<CursorTargetEventArgs> HighlightChanged;

        public event EventHandler<CursorTargetEventArgs> SelectionChanged;

        /// <summary>
        /// Written by OnHighlightChanged, or by subclasses through the protected setter.
        /// </summary>
        public bool Highlighted { get; protected set; }
        
        public bool Selected { get; protected set; }

        /// <summary>
        /// Empty by default, which turns off both tooltip calls; a subclass opts in by overriding
        /// this.
        /// </summary>
        public virtual StaticString TooltipClass { get { return StaticString.Empty; } }

        public virtual string TooltipContent { get { return string.Empty; } }

        public virtual object TooltipContext { get { return null; } }

        /// <summary>
        /// The base versions accept everything, and overrides can refuse.
        /// </summary>
        public virtual bool ValidateSelection()
        { return true; }

        public virtual bool ValidateHighlight()
        { return true; }

        /// <summary>
        /// Each mouse event samples Input.mousePosition when it is raised, so handlers get the
        /// cursor position at dispatch time.
        /// </summary>
        protected internal virtual void OnCursorClick(MouseButton mouseButton)
        {
            if (this.Click != null)
            {
                this.Click(this, new CursorTargetMouseEventArgs(new CursorTarget[] { this }, global::CursorAction.Click, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        protected internal virtual void OnCursorDown(MouseButton mouseButton)
        {
            if (this.Down != null)
            {
                this.Down(this, new CursorTargetMouseEventArgs(new CursorTarget[] { this }, global::CursorAction.Down, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        protected internal virtual void OnCursorDrag(MouseButton mouseButton)
        {
            if (this.Drag != null)
            {
                this.Drag(this, new CursorTargetMouseEventArgs(new CursorTarget[] { this }, global::CursorAction.Drag, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        protected internal virtual void OnCursorEnter()
        {
            if (this.Enter != null)
            {
                this.Enter(this, new CursorTargetEventArgs(new CursorTarget[] { this }, global::CursorAction.Enter));
            }

            // Runs after the Enter handlers, and also when there are none.
            OnShowTooltip();
        }

        protected internal virtual void OnCursorExit()
        {
            if (this.Exit != null)
            {
                this.Exit(this, new CursorTargetEventArgs(new CursorTarget[] { this }, global::CursorAction.Exit));
            }

            OnHideTooltip();
        }

        protected internal virtual void OnCursorUp(MouseButton mouseButton)
        {
            if (this.Up != null)
            {
                this.Up(this, new CursorTargetMouseEventArgs(new CursorTarget[] { this }, global::CursorAction.Up, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        /// <summary>
        /// The state is stored before the event fires, so handlers that read Highlighted see the
        /// new value. The event args are the plain base type, with the action set to
        /// HighlightChanged.
        /// </summary>
        protected internal virtual void OnHighlightChanged(bool previouslyHighlighted, bool highlighted)
        {
            // Update the highlight state.
            this.Highlighted = highlighted;

            // Spread the word.
            if (this.HighlightChanged != null)
            {
                this.HighlightChanged(this, new CursorTargetEventArgs(new CursorTarget[] { this }, global::CursorAction.HighlightChanged));
            }
        }

        /// <summary>
        /// The state is stored before the event fires, so handlers that read Selected see the new
        /// value.
        /// </summary>
        protected internal virtual void OnSelectionChanged(bool previouslySelected, bool selected)
        {
            // Update the selection state.
            this.Selected = selected;

            // Spread the word.
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, new CursorTargetEventArgs(new CursorTarget[] { this }, global::CursorAction.SelectionChanged));
            }
        }

        /// <summary>
        /// Called when the cursor is exited and we must trigger the chain of tooltip related actions.
        /// </summary>
        protected virtual void OnHideTooltip()
        {
            // Uses the same guard as OnShowTooltip, so only targets able to show a tooltip ask the
            // service to hide one.
            if (!StaticString.IsNullOrEmpty(this.TooltipClass))
            {
                if (this.tooltipService == null)
                {
                    this.tooltipService = Cyrotor.Unity.Framework.Services.GetService<IGuiTooltipService>();
                }

                this.tooltipService.HideTooltip();
            }
        }

        /// <summary>
        /// Called when the cursor enters the target and we must trigger the chain of tooltip related actions.
        /// </summary>
        protected virtual void OnShowTooltip()
        {
            if (!StaticString.IsNullOrEmpty(this.TooltipClass))
            {
                if (this.tooltipService == null)
                {
                    this.tooltipService = Cyrotor.Unity.Framework.Services.GetService<IGuiTooltipService>();
                }

                // Content and context are read from the virtual properties on each enter, so
                // overrides can return new values every time.
                this.tooltipService.ShowTooltip(this.TooltipClass, this.TooltipContent, this.TooltipContext, 0f);
            }
        }

        /// <summary>
        /// Start is a coroutine: the Collider check runs first, and then the base Start coroutine
        /// is yielded so its initialisation goes on.
        /// </summary>
        protected override System.Collections.IEnumerator Start()
        {
            Diagnostics.Assert(
                this.transform.gameObject.GetComponent<Collider>() != null,
                "Game object " + this.transform.gameObject.name + " need to have a collider to use a cursor target behavior.");
            
            yield return base.Start();
        }
    }
}
