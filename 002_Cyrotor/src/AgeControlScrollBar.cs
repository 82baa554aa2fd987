/*
 * Sizes a scroll bar and its thumb, and places the thumb in proportion to a scroll offset within a
 * larger dimension. Awake logs a warning when the thumb is unassigned or is not a direct child.
 */
using UnityEngine;
using Cyrotor;

[ExecuteInEditMode]
public class AgeControlScrollBar:AgeControl
{
    #region Data
        [SerializeField]
        private AgeTransform thumb;
    #endregion

    #region Interface
        public AgeTransform Thumb
        {
            get { return this.thumb; }
            set { this.thumb = value; }
        }

        /// <summary>
        /// Sets the track width, and the thumb width only when a thumb is assigned.
        /// </summary>
        public void ConfigureWidth(float width, float thumbWidth)
        {
            this.AgeTransform.Width = width;
            if (this.Thumb != null)
            {
                this.thumb.Width = thumbWidth;
            }
        }

        public void ConfigureHeight(float height, float thumbHeight)
        {
            this.AgeTransform.Height = height;
            if (this.Thumb != null)
            {
                this.thumb.Height = thumbHeight;
            }
        }

        /// <summary>
        /// Scales the offset to the track: thumb.X = round(trackWidth × globalX / globalDimension).
        /// Example: width 200, globalX 250, globalDimension 1000 give 50. A zero globalDimension
        /// makes the ratio infinite or NaN.
        /// </summary>
        public void SetXPosition(float globalX, float globalDimension)
        {
            if (this.Thumb != null)
            {
                this.thumb.X = Mathf.Round(this.AgeTransform.Width * (globalX / globalDimension));
            }
        }

        /// <summary>
        /// Same proportion on the vertical axis, using the track height.
        /// </summary>
        public void SetYPosition(float globalY, float globalDimension)
        {
            if (this.Thumb != null)
            {
                this.thumb.Y = Mathf.Round(this.AgeTransform.Height * (globalY / globalDimension));
            }
        }
    #endregion

    #region AgeControl Collaboration

        protected override void Awake()
        {
            base.Awake();
            // Only warns. The position and size methods skip a null thumb, and a thumb that is not
            // a child is still used.
            if (this.thumb == null)
            {
                Diagnostics.LogWarning("Undefined thumb in scrollbar " + this.name + " of " + this.transform.parent.name, new object[0]);
            }
            else if(this.thumb.transform.parent != this.transform)
            {
                Diagnostics.LogWarning("The thumb <" + this.thumb.name + "> assigned to scrollbar " + this.name + " of " + this.transform.parent.name + " is not its child", new object[0]);
            }
        }

    #endregion
}
