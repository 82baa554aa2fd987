/*
 * Tracks whether the pointer is over this control and broadcasts that state to child objects
 * through OnUpdateInteraction. On each enter or leave transition it also calls an optional method
 * on a target object, passing this GameObject. In the editor it re-broadcasts on every render so
 * the child visuals match the state.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AgeControlHoverArea : AgeControl
{
    #region Data
        /// <summary>
        /// Enter callback target and method. The method is sent with RequireReceiver, so Unity
        /// reports an error if the target has no such method.
        /// </summary>
        public GameObject OnMouseEnterObject;
        public object OnMouseEnterDataObject;

        public string OnMouseEnterMethod = string.Empty;
        public string OnMouseEnterData = string.Empty;

        public GameObject OnMouseLeaveObject;
        public object OnMouseLeaveDataObject;

        public string OnMouseLeaveMethod = string.Empty;
        public string OnMouseLeaveData = string.Empty;

        private AgeControlInteractionState interactionState;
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
    #endregion

    #region AgeControl Collaboration

        public override void MouseEnter(Vector2 cursor)
        {
            // Children are notified before the callback runs, and only on a real transition, so
            // repeated enter calls do nothing.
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

        public override void EditorRender(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
        {
            if (!Application.isPlaying)
            {
                NotifyChange();
            }
        }
    #endregion

    #region Internal

        /// <summary>
        /// Play mode walks the AgeTransform children; editor mode walks the Unity Transform
        /// children.
        /// </summary>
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

        private void OnResetInteraction()
        {
            this.Hovered = false;
            // Also clears On, so children see neither hover nor press after a reset.
            this.interactionState.On = false;
            NotifyChange();
        }
    #endregion
}
