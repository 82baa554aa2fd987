using Cyrotor;
using UnityEngine;

// Constants to be defined for this menu global configuration
[ExecuteInEditMode]
public class AgeControlScrollView : AgeControl
{
	/// <summary>
	/// Wheel step multiplier: a table moves this many rows or columns per wheel unit, and a free
	/// area moves 30 px (vertical) or 5 px (horizontal) times this per unit.
	/// </summary>
	public const float ScrollWheelIncrement =           5.0f;
	#region Serialized
	
    // Optional scrollable area positions and size
    [SerializeField]
    private AgeTransform viewport;
    // Mandatory scrollable area actual size
    [SerializeField]
    private AgeTransform virtualArea;
    
    // NO default value because they differ per menu
    [SerializeField]
    private AgeControlScrollBar verticalScrollBar;
    [SerializeField]
    private AgeControlScrollBar horizontalScrollBar;

    // Note lengths are not adapted automatically to scale with the view area to avoid
    // rounding artifacts: it's meant to be fixed with graphic resources
    [SerializeField]
    private bool adjustViewport = true;
    
    [SerializeField]
    private AgeScrollbarDisplay displayHorizontal   = AgeScrollbarDisplay.AS_NEEDED;
    [SerializeField]
    private AgeScrollbarDisplay displayVertical     = AgeScrollbarDisplay.AS_NEEDED;
    #endregion // Serialized

    #region Serialized and public properties

    // NO default value because they differ per menu

    public bool AdjustViewport
    {
        get
        {
            return adjustViewport;
        }
        set
        {
            if (adjustViewport != value)
            {
                adjustViewport = value;
                this.Configure();
            }
        }
    }

    // Display both axis based scroll bars as needed ?
    public AgeScrollbarDisplay DisplayHorizontal
    {
        get
        {
            return this.displayHorizontal;
        }

        set
        {
            if (this.displayHorizontal != value)
            {
                this.displayHorizontal = value;
                this.Configure();
            }
        }
    }

    public AgeScrollbarDisplay DisplayVertical
    {
        get
        {
            return this.displayVertical;
        }

        set
        {
            if (this.displayVertical != value)
            {
                this.displayVertical = value;
                this.Configure();
            }
        }
    }


    public AgeTransform Viewport
    {
        get
        {
            return this.viewport;
        }

        set
        {
            this.viewport = value;
        }
    }

    public AgeTransform VirtualArea
    {
        get
        {
            return virtualArea;
        }

        set
        {
            virtualArea = value;
        }
    }

    public AgeControlScrollBar VerticalScrollBar
    {
        get
        {
            return verticalScrollBar;
        }

        set
        {
            verticalScrollBar = value;
        }
    }

    public AgeControlScrollBar HorizontalScrollBar
    {
        get
        {
            return horizontalScrollBar;
        }

        set
        {
            horizontalScrollBar = value;
        }
    }

    #endregion // Serialized and public properties

    #region Custom methods

    /// <summary>
    /// Scrolls to the top by zeroing the offset, then recomputes the scroll bars and clamps the
    /// position.
    /// </summary>
    public void ResetUp()
    {
        if (this.VirtualArea != null)
        {
            this.VirtualArea.Y = 0.0f;
            this.Configure();
        }
    }

    public void ResetLeft()
    {
        if (this.VirtualArea != null)
        {
            this.VirtualArea.X = 0.0f;
            this.Configure();
        }
    }

    /// <summary>
    /// Configure runs first so that the viewport margins and sizes are current before the bottom
    /// offset is derived from them. For example, a 300 px viewport over 1000 px of content gives Y
    /// = -700.
    /// </summary>
    public void ResetDown()
    {
        if (this.VirtualArea != null)
        {
            this.Configure();
            if (this.Viewport != null && this.VirtualArea.Height > this.Viewport.Height)
            {
                this.VirtualArea.Y = this.Viewport.Height - this.VirtualArea.Height;
            }
            else
            {
                this.VirtualArea.Y = 0.0f;
            }

            this.ConstraintAndPlace();
        }
    }

    #endregion // Custom methods

    #region Overridden methods
    /// <summary>
    /// Positive increments raise Y or X, which moves the content toward its start, because
    /// ConstraintAndPlace clamps the offset to [viewport - virtual, 0].
    /// </summary>
    public override void MouseWheel(float increment)
    {
        // Make some angle values to create the virtual movement
        if (this.VerticalScrollBar != null)
        {
            // A scroll bar without a virtual area moves nothing.
            if (this.VirtualArea != null && this.VirtualArea.TableArrangement)
            {
                // A bit crapy, but usefull: if the virtual area is a table (containing a list menu for
                // example), we move of one table line at a time by simulating upon an offset
                this.VirtualArea.Y += ScrollWheelIncrement * increment * (this.VirtualArea.ChildHeight + this.VirtualArea.VerticalSpacing);
            }
            else if (this.VirtualArea != null)
            {
                // Arbitraty value
                this.VirtualArea.Y += 30.0f * increment * ScrollWheelIncrement;
            }
            this.ConstraintAndPlace();
        }
        else if (this.HorizontalScrollBar != null)
        {
            if (this.VirtualArea != null && this.VirtualArea.TableArrangement)
            {
                // Like for the vertical if the table contains a unique line
                this.VirtualArea.X += ScrollWheelIncrement * increment * (this.VirtualArea.ChildWidth + this.VirtualArea.HorizontalSpacing);
            }
            else if (this.VirtualArea != null)
            {
                // Arbitraty value
                this.VirtualArea.X += 5.0f * increment * ScrollWheelIncrement;
            }
            this.ConstraintAndPlace();
        }
    }

    /// <summary>
    /// The viewport and scroll bars are flagged dirty by hand because Awake turns off dirty
    /// propagation for this transform.
    /// </summary>
    public override void OnPositionRecomputed()
    {
        base.OnPositionRecomputed();
        if (viewport != null)
        {
            viewport.DirtyPosition = true;
        }

        if (verticalScrollBar != null)
        {
            verticalScrollBar.AgeTransform.DirtyPosition = true;
        }

        if (horizontalScrollBar != null)
        {
            horizontalScrollBar.AgeTransform.DirtyPosition = true;
        }

        this.Configure();
    }
    #endregion // Overridden methods

    #region MonoBehaviour Methods

    /// <summary>
    /// Only logs warnings about a broken hierarchy and never repairs it. The scroll view expects
    /// the viewport and scroll bars as direct children and the virtual area as a child of the
    /// viewport.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (this.Viewport == null)
        {
            Diagnostics.LogWarning("Undefined viewport in scrollview " + this.name);
        }
        else if (this.Viewport.transform.parent != this.transform)
        {
            Diagnostics.LogWarning("The viewport <" + this.Viewport.name + "> assigned to scrollview " + this.name + " is not its child");
        }

        if (this.VirtualArea == null)
        {
            Diagnostics.LogWarning("Undefined virtualArea in scrollview " + this.name);
        }
        else if (this.viewport != null && this.VirtualArea.transform.parent != this.Viewport.transform)
        {
            Diagnostics.LogWarning("The virtualArea <" + this.VirtualArea.name + "> assigned to scrollview " + this.name + " is not the child of its viewport " + this.Viewport.name);
        }

        if (this.HorizontalScrollBar != null && this.HorizontalScrollBar.transform.parent != this.transform)
        {
            Diagnostics.LogWarning("The HorizontalScrollBar <" + this.HorizontalScrollBar.name + "> assigned to scrollview " + this.name + " is not its child");
        }

        if (this.VerticalScrollBar != null && this.VerticalScrollBar.transform.parent != this.transform)
        {
            Diagnostics.LogWarning("The VerticalScrollBar <" + this.VerticalScrollBar.name + "> assigned to scrollview " + this.name + " is not its child");
        }

        // Switch off propagation to makes us more efficient by switching off propagation
        this.AgeTransform.PropagateDirty = false;
    }

    /// <summary>
    /// Derives scroll bar visibility, the viewport margins and the thumb lengths, then re-clamps
    /// the content position. It runs on every display setting change and every layout recompute.
    /// </summary>
    private void Configure()
    {
        bool horizontalScrollbarVisible = false;
        if (this.HorizontalScrollBar != null)
        {
            // AS_NEEDED_OFFSCREEN always shows the bar. AS_NEEDED shows it only when the content
            // exceeds this control's own width, not the viewport's width.
            if (this.displayHorizontal == AgeScrollbarDisplay.AS_NEEDED_OFFSCREEN)
            {
                horizontalScrollbarVisible = true;
            }
            else if (this.displayHorizontal == AgeScrollbarDisplay.AS_NEEDED && this.VirtualArea != null && this.Viewport != null)
            {
                // Does the viewport cut the virtual area horizontally: we benefit from the race condition
                // between the virtual area and its viewport, who's been updated first doesn't really matter
                // since we need both up to date
                if (this.VirtualArea.Width > this.AgeTransform.Width)
                {
                    horizontalScrollbarVisible = true;
                }
            }

            // Hiding is done by alpha only, so a hidden bar keeps its transform and layout.
            this.HorizontalScrollBar.AgeTransform.Alpha = horizontalScrollbarVisible ? 1.0f : 0.0f;
        }

        // The horizontal bar is resolved first, so its height is removed from the space left for
        // the vertical bar, but the vertical decision does not feed back into the horizontal one.
        float viewportHeightAdaptation = this.AgeTransform.Height;
        if (horizontalScrollbarVisible && this.HorizontalScrollBar != null)
        {
            // Diminish the configured height by the one of the horizontal zoombar
            viewportHeightAdaptation -= this.HorizontalScrollBar.AgeTransform.Height;
        }
        
        bool verticalScrollbarVisible = false;
        if (this.VerticalScrollBar != null)
        {
            if (this.displayVertical == AgeScrollbarDisplay.AS_NEEDED_OFFSCREEN)
            {
                verticalScrollbarVisible = true;
            }
            else if (this.displayVertical == AgeScrollbarDisplay.AS_NEEDED && this.VirtualArea != null && this.Viewport != null)
            {
                // Does the viewport cut the virtual area vertically: we benefit from the race condition
                // between the virtual area and its viewport, who's been updated first doesn't really matter
                // since we need both up to date
                if (this.VirtualArea.Height > this.AgeTransform.Height)
                {
                    verticalScrollbarVisible = true;
                }
            }

            this.VerticalScrollBar.AgeTransform.Alpha = verticalScrollbarVisible ? 1.0f : 0.0f;
        }

        float viewportWidthAdaptation = this.AgeTransform.Width;
        if (verticalScrollbarVisible && this.VerticalScrollBar != null)
        {
            // Diminish the configured width by the one of the vertical zoombar
            viewportWidthAdaptation -= this.VerticalScrollBar.AgeTransform.Width;
        }

        // Update the optional viewport positions and size
        if (this.Viewport != null && this.AdjustViewport)
        {
            if (horizontalScrollbarVisible && this.HorizontalScrollBar != null)
            {
                this.Viewport.PixelMarginBottom = this.HorizontalScrollBar.AgeTransform.Height;
            }
            else
            {
                this.Viewport.PixelMarginBottom = 0;
            }
            if (verticalScrollbarVisible && this.VerticalScrollBar != null)
            {
                this.Viewport.PixelMarginRight = this.VerticalScrollBar.AgeTransform.Width;
            }
            else
            {
                this.Viewport.PixelMarginRight = 0;
            }
        }

        // Configure both scrollbars
        // Roundings to **always** have an ending point when dragging scrollbars
        // Use floor since the bar could be entirely inside the scrollbar
        float configuredWidth = viewportWidthAdaptation;
        // Thumb length is proportional to the visible fraction. For example, a 400 px track, a 200
        // px viewport and 800 px of content give a 100 px thumb.
        if (horizontalScrollbarVisible && this.HorizontalScrollBar != null && this.VirtualArea != null && this.Viewport != null && this.VirtualArea.Width > this.Viewport.Width)
        {
            configuredWidth = Mathf.Round(configuredWidth * (this.Viewport.Width / this.VirtualArea.Width));
        }

        float configuredHeight = viewportHeightAdaptation;
        if (verticalScrollbarVisible && this.VerticalScrollBar != null && this.VirtualArea != null && this.Viewport != null && this.VirtualArea.Height > this.Viewport.Height)
        {
            configuredHeight = Mathf.Round(configuredHeight * (this.Viewport.Height / this.VirtualArea.Height));
        }

        if (this.HorizontalScrollBar != null)
        {
            this.HorizontalScrollBar.ConfigureWidth(viewportWidthAdaptation, configuredWidth);
        }

        if (this.VerticalScrollBar != null)
        {
            this.VerticalScrollBar.ConfigureHeight(viewportHeightAdaptation, configuredHeight);
        }

        // Constraint what must not happen: if needed, configure positions
        this.ConstraintAndPlace();
    }

    /// <summary>
    /// Keeps the offset in [viewport - virtual, 0] on each axis, or at 0 when the content fits, and
    /// mirrors the offset to the bars as a positive distance. It does nothing without both a
    /// viewport and a virtual area.
    /// </summary>
    private void ConstraintAndPlace()
    {
        // Constraint virtual area - when properly set it's the child of the optional viewport
        if (this.virtualArea != null && this.viewport != null)
        {
            // Use round since we ignore the visible height/width adaptation the scollbars have but that
            // we can but don't since they are not visible
            if (this.virtualArea.Width > this.viewport.Width)
            {
                // Now we know that we got to have the virtual area contained inside the real one for the moment
                // (backgrounds have fixed sizes: we need a bit more optimization later)
                this.virtualArea.X = Mathf.Round(Mathf.Clamp(this.virtualArea.X, this.viewport.Width - this.virtualArea.Width, 0.0f));
                if (this.horizontalScrollBar != null)
                {
                    this.horizontalScrollBar.SetXPosition(-this.virtualArea.X, this.virtualArea.Width);
                }
            }
            else
            {
                this.virtualArea.X = 0.0f;
                if (this.horizontalScrollBar != null)
                {
                    this.horizontalScrollBar.SetXPosition(0.0f, this.virtualArea.Width);
                }
            }

            // Unlike X, Y is not rounded here, so vertical offsets can stay fractional.
            if (this.virtualArea.Height > this.viewport.Height)
            {
                // Now we know that we got to have the virtual area contained inside the real one for the moment
                // (backgrounds have fixed sizes: we need a bit more optimization later)
                this.virtualArea.Y = Mathf.Clamp(this.virtualArea.Y, this.viewport.Height - this.virtualArea.Height, 0.0f);
                if (this.verticalScrollBar != null)
                {
                    this.verticalScrollBar.SetYPosition(-this.virtualArea.Y, this.virtualArea.Height);
                }
            }
            else
            {
                this.virtualArea.Y = 0.0f;
                if (this.verticalScrollBar != null)
                {
                    this.verticalScrollBar.SetYPosition(0.0f, this.virtualArea.Height);
                }
            }
        }
    }
    #endregion // MonoBehaviour Methods

    /// <summary>
    /// Message receiver, so it keeps no direct callers.
    /// </summary>
    private void OnRaisePositionRecomputed()
    {
        this.Configure();
    }

    #region OnSendMessage
    // Could also be raised by the scrollbar, ugly but faster
    private void OnResetInteraction()
    {
        if (this.virtualArea != null)
        {
            this.virtualArea.X = 0.0f;
            this.virtualArea.Y = 0.0f;
        }
        this.Configure();
    }

    // Scrolling callback
    private void OnScrollOffset(Vector2 offset)
    {
        if (this.virtualArea != null && this.viewport != null)
        {
            if (this.VirtualArea != null && this.Viewport != null)
            {
                if (offset.x != 0.0f && this.VirtualArea.Width > this.Viewport.Width)
                {
                    offset.x *= this.VirtualArea.Width / this.Viewport.Width; 
                }
                if (offset.y != 0.0f && this.VirtualArea.Height > this.Viewport.Height)
                {
                    offset.y *= this.VirtualArea.Height / this.Viewport.Height;
                }
            }
            this.virtualArea.X -= Mathf.Round(offset.x);
            this.virtualArea.Y -= Mathf.Round(offset.y);

            // The content is clamped only when something moved, which avoids resending positions
            // to the bars.
            if (offset.x != 0.0f || offset.y != 0.0f)
            {
                this.ConstraintAndPlace();
            }
        }
    }
    #endregion // OnSendMessage
}
