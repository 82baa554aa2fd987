/*
 * Adds the mouse button and position to the base payload. CursorTarget fills MousePosition from
 * Input.mousePosition at the moment the event is raised.
 */
namespace Cyrotor.Unity.View
{
    using UnityEngine;

    public class CursorTargetMouseEventArgs : CursorTargetEventArgs
    {
        public CursorTargetMouseEventArgs(CursorTarget[] cursorTargets, CursorAction cursorAction, MouseButton mouseButton, Vector3 mousePosition)
            : base(cursorTargets, cursorAction)
        {
            this.MouseButton = mouseButton;
            this.MousePosition = mousePosition;
        }

        public MouseButton MouseButton { get; protected set; }

        public Vector3 MousePosition { get; protected set; }
    }
}
