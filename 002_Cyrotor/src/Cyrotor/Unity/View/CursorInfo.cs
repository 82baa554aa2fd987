/*
 * Holds one mouse button's press state that the cursor manager keeps from down to up: the targets
 * hovered at the press, the press position, and whether movement has passed the drag threshold.
 */
#region Usings

using System.Collections.Generic;
using UnityEngine;

#endregion

namespace Cyrotor.Unity.View
{
    public struct CursorInfo
    {
        public bool HasDrag;

        public List<CursorTarget> HighlightedTargetsOnDown;

        public MouseButton MouseButton;

        public Vector2 MousePositionOnDown;

        /// <summary>
        /// The constructor gives each button its own empty target list, so the manager can clear
        /// and refill the list without null checks.
        /// </summary>
        public CursorInfo(MouseButton mouseButton)
        {
            this.HasDrag = false;
            this.HighlightedTargetsOnDown = new List<CursorTarget>();
            this.MouseButton = mouseButton;
            this.MousePositionOnDown = new Vector2();
        }
    }
}
