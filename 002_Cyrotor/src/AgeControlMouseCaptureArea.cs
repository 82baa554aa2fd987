/*
 * Turns a press inside the control into a drag gesture and reports each phase to optional target
 * methods: mouse enter, leave, down and up, plus drag started, moved and completed. A press while
 * hovered arms the control. The first drag event while armed starts dragging, and each drag event
 * forwards its offset. A release while dragging completes the drag before disarming. The hover and
 * armed flags live in interactionState, which is broadcast to children through
 * OnUpdateInteraction.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AgeControlMouseCaptureArea : AgeControl
{
    #region Data
        /// <summary>
        /// Each callback is a target plus a method name sent with RequireReceiver. The drag moved
        /// method receives the Vector2 offset; every other callback receives this GameObject.
        /// </summary>
        public GameObject OnDragStartedObject;
        public object OnDragStartedDataObject;

        public string OnDragStartedMethod = string.Empty;
        public string OnDragStartedData = string.Empty;

        public GameObject OnDragMovedObject;
        public object OnDragMovedDataObject;

        public string OnDragMovedMethod = string.Empty;
        public string OnDragMovedData = string.Empty;

        public GameObject OnDragCompletedObject;
        public object OnDragCompletedDataObject;

        public string OnDragCompletedMethod = string.Empty;
        public string OnDragCompletedData = string.Empty;


        public GameObject OnMouseEnterObject;
        public object OnMouseEnterDataObject;

        public string OnMouseEnterMethod = string.Empty;
        public string OnMouseEnterData = string.Empty;


        public GameObject OnMouseLeaveObject;
        public object OnMouseLeaveDataObject;

        public string OnMouseLeaveMethod = string.Empty;
        public string OnMouseLeaveData = string.Empty;


        public GameObject OnMouseDownObject;
        public object OnMouseDownDataObject;

        public string OnMouseDownMethod = string.Empty;
        public string OnMouseDownData = string.Empty;


        public GameObject OnMouseUpObject;
        public object OnMouseUpDataObject;

        public string OnMouseUpMethod = string.Empty;
        public string OnMouseUpData = string.Empty;

        private AgeControlInteractionState interactionState;

        /// <summary>
        /// Set by the first drag event while armed; cleared on release or reset.
        /// </summary>
        private bool dragging;
    #endregion

    #region Interface
        public bool Hovered
        {
            get { return interactionState.Hover; }
            private set
            {
                if (interactionState.Hover != value)
                {
                    interactionState.Hover = value;
                }
            }
        }

        public bool Armed
        {
            get { return interactionState.On; }
            private set
            {
                if (interactionState.On != value)
                {
                    interactionState.On = value;
                }
            }
        }

        public bool Dragging
        {
            get { return dragging; }
            private set
            {
                // The started and completed callbacks fire only while Armed, so Dragging must be
                // changed before Armed is cleared for the completed callback to be sent.
                // OnResetInteraction clears Armed first, so a reset in mid-drag ends the drag
                // without a completed callback.
                if (dragging != value)
                {
                    this.dragging = value;
                    if (this.dragging && Armed)
                    {
                        if (this.OnDragStartedObject && !string.IsNullOrEmpty(this.OnDragStartedMethod))
                        {
                            this.OnDragStartedObject.SendMessage(this.OnDragStartedMethod, base.gameObject, SendMessageOptions.RequireReceiver);
                        }
                    }
                    else if (!dragging && Armed)
                    {
                        if (this.OnDragCompletedObject && !string.IsNullOrEmpty(this.OnDragCompletedMethod))
                        {
                            this.OnDragCompletedObject.SendMessage(this.OnDragCompletedMethod, base.gameObject, SendMessageOptions.RequireReceiver);
                        }
                    }
                }
            }
        }
    #endregion

    #region AgeControl Collaboration

        public override void MouseEnter(Vector2 cursor)
        {
            if (!this.Hovered)
            {
                this.Hovered = true;
                NotifyChange();
                if (this.OnMouseEnterObject && !string.IsNullOrEmpty(this.OnMouseEnterMethod))
                {
                    this.OnMouseEnterObject.SendMessage(this.OnMouseEnterMethod, base.gameObject, SendMessageOptions.RequireReceiver);
                }
            }
            base.MouseEnter(cursor);
        }

        public override void MouseLeave(Vector2 cursor)
        {
            if (this.Hovered)
            {
                this.Hovered = false;
                NotifyChange();
                if (this.OnMouseLeaveObject && !string.IsNullOrEmpty(this.OnMouseLeaveMethod))
                {
                    this.OnMouseLeaveObject.SendMessage(this.OnMouseLeaveMethod, base.gameObject, SendMessageOptions.RequireReceiver);
                }
            }
            base.MouseLeave(cursor);
        }

        public override void MouseDown(Vector2 cursor)
        {
            // Presses outside the control are ignored, so a drag can only begin inside it.
            if (Hovered)
            {
                this.Armed = true;
                NotifyChange();
                if (this.OnMouseDownObject && !string.IsNullOrEmpty(this.OnMouseDownMethod))
                {
                    this.OnMouseDownObject.SendMessage(this.OnMouseDownMethod, base.gameObject, SendMessageOptions.RequireReceiver);
                }
            }
        }

        public override void MouseUp(Vector2 cursor)
        {
            // The release need not be over the control. Dragging is cleared while still armed so
            // the drag completed callback fires first, then the mouse up callback. A click without
            // any drag sends neither callback.
            if (Armed && Dragging)
            {
                Dragging = false;
                if (this.OnMouseUpObject && !string.IsNullOrEmpty(this.OnMouseUpMethod))
                {
                    this.OnMouseUpObject.SendMessage(this.OnMouseUpMethod, base.gameObject, SendMessageOptions.RequireReceiver);
                }
            }
            // Every release disarms the control and refreshes the children.
            this.Armed = false;
            NotifyChange();
        }

        public override void MouseDrag(Vector2 offset)
        {
            // The first drag event after arming starts the drag and fires drag started. Drags
            // while unarmed, such as ones begun outside the control, are ignored.
            if (Armed && !Dragging)
            {
                Dragging = true;
            }

            // The moved callback also receives the event that started the drag, with the offset
            // exactly as passed in.
            if (Dragging && this.OnDragMovedObject && !string.IsNullOrEmpty(this.OnDragMovedMethod))
            {
                this.OnDragMovedObject.SendMessage(this.OnDragMovedMethod, offset, SendMessageOptions.RequireReceiver);
            }
        }

        public override void EditorRender(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
        {
            if (!Application.isPlaying)
            {
                NotifyChange();
            }
        }
    #endregion

    #region Internal

        private void NotifyChange()
        {
            if (Application.isPlaying)
            {
                List<AgeTransform> childrens = this.AgeTransform.GetChildren();
                for (int loop = 0; loop < childrens.Count; loop += 1)
                {
                    childrens[loop].gameObject.SendMessage("OnUpdateInteraction", interactionState, SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                foreach (Transform child in this.transform)
                {
                    child.SendMessage("OnUpdateInteraction", interactionState, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        /// <summary>
        /// Clearing Armed before Dragging means no drag completed callback is sent on reset.
        /// </summary>
        private void OnResetInteraction()
        {
            this.Hovered = false;
            this.Armed = false;
            this.Dragging = false;
            NotifyChange();
        }
    #endregion
}
