using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlSliderRadial : AgeControlSlider
{
    #region Serialized
    [SerializeField]
    private float angle = 0.0f;

    /// <summary>
    /// Radii are fractions of the parent's half-size. The value range maps linearly from MinRadius
    /// to MaxRadius.
    /// </summary>
    [SerializeField]
    private float privateMinRadius = 0.7f;
    [SerializeField]
    private float privateMaxRadius = 0.8f;
    #endregion // Serialized

    #region Public properties
    /// <summary>
    /// Direction of the slider axis in degrees. The 90 - Angle conversion makes 0 point up and
    /// increases clockwise in screen space.
    /// </summary>
    public float Angle
    {
        get
        {
            return this.angle;
        }

        set
        {
            if (this.angle != value)
            {
                this.angle = value;
            }
        }
    }

    public override float CurrentValue
    {
        get
        {
            return this.currentValue;
        }

        set
        {
            if (this.currentValue != value)
            {
                this.currentValue = value;

                // Code ugly to get preadjusted dynamically by the context value
                if (this.currentValue < this.MinValue)
                {
                    this.currentValue = this.MinValue;
                }
                else if (this.currentValue > this.MaxValue)
                {
                    this.currentValue = this.MaxValue;
                }

                // For example, Min 0, Max 10, value 5 and radii 0.7 to 0.8 give a relative radius
                // of 0.75.
                float relativeRadius = (this.CurrentValue - this.MinValue) / (this.MaxValue - this.MinValue) * (this.MaxRadius - this.MinRadius) + this.MinRadius;

                float parentRadius = 0.5f * this.AgeTransform.GetParent().Width;
                // Separate horizontal and vertical half-sizes let the track follow an ellipse in a
                // non-square parent. Y is subtracted because screen Y grows downward.
                float sY = 0.5f * this.AgeTransform.GetParent().Height;
                this.AgeTransform.X = parentRadius + (parentRadius * relativeRadius * Mathf.Cos(Mathf.Deg2Rad * (90.0f - this.Angle))) - 0.5f * this.AgeTransform.Width;
                this.AgeTransform.Y = sY - (sY * relativeRadius * Mathf.Sin(Mathf.Deg2Rad * (90.0f - this.Angle))) - 0.5f * this.AgeTransform.Height;

                // Because this outside controller does class the underlying structure (the container is rounding the value)
                // OnApplyText, we need to do just the same here
                float displayValue = this.CurrentValue;
                if (this.Increment > 0.0f)
                {
                    displayValue = this.MinValue + this.Increment * Mathf.Round((this.CurrentValue - this.MinValue) / this.Increment);
                }

                // A bit duplicated but fastest way to do it since we have no globals tagging in the menu system
                if (Application.isPlaying)
                {
                    List<AgeTransform> transforms = this.AgeTransform.GetChildren();
                    for (int i = 0; i < transforms.Count; ++i)
                    {
                        if (String.IsNullOrEmpty(this.ValueFormat))
                        {
                            transforms[i].gameObject.SendMessage("OnApplyText", displayValue.ToString("######0"), SendMessageOptions.DontRequireReceiver);
                        }
                        else
                        {
                            transforms[i].gameObject.SendMessage("OnApplyText", displayValue.ToString(this.ValueFormat), SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
                else
                {
                    foreach (Transform childTransform in this.transform)
                    {
                        if (String.IsNullOrEmpty(this.ValueFormat))
                        {
                            childTransform.SendMessage("OnApplyText", displayValue.ToString("######0"), SendMessageOptions.DontRequireReceiver);
                        }
                        else
                        {
                            childTransform.SendMessage("OnApplyText", displayValue.ToString(this.ValueFormat), SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }
        }
   }

    public float MaxRadius
    {
        get
        {
            return this.privateMaxRadius;
        }

        set
        {
            if (this.privateMaxRadius != value)
            {
                this.privateMaxRadius = value;
            }
        }
    }

    public float MinRadius
    {
        get
        {
            return this.privateMinRadius;
        }

        set
        {
            if (this.privateMinRadius != value)
            {
                this.privateMinRadius = value;
            }
        }
    }
    #endregion // Public properties

    #region Overridden methods
    public override void MouseDrag(Vector2 offset)
    {
        if (this.Armed)
        {
            // First find out the indicator relative radius
            float radius = 0.5f * this.AgeTransform.GetParent().Width;
            float sY = 0.5f * this.AgeTransform.GetParent().Height;

            // The current radius is recovered from the knob's centre position, normalised per axis
            // by the same half-sizes used when placing it.
            float relativeX = (this.AgeTransform.X - radius + 0.5f * this.AgeTransform.Width) / radius;
            float relativeY = (this.AgeTransform.Y - sY + 0.5f * this.AgeTransform.Height) / sY;
            float relativeRadius = Mathf.Sqrt(relativeX * relativeX + relativeY * relativeY);

            // dragX/Y may be changed by the relative parent transform scale
            offset.x /= radius;
            offset.y /= sY;
            // Only the drag component along the slider axis counts. Y is negated to match the
            // downward screen Y.
            float projectedIndicatorOffset = offset.x * Mathf.Cos(Mathf.Deg2Rad * (90.0f - this.Angle)) - offset.y * Mathf.Sin(Mathf.Deg2Rad * (90.0f - this.Angle));

            relativeRadius += projectedIndicatorOffset;

            // Some C# properties would be nice - does nothing is max and min are the same value, in which case only the cursors values are considered
            // We could check for available precision here etc. but CPU would suffer - It's up to the control CONFIGURATION to ensure its coherence
            this.CurrentValue = this.MinValue + (relativeRadius - this.MinRadius) / (this.MaxRadius - this.MinRadius) * (this.MaxValue - this.MinValue);

            // Call the optional OnDrag method if needed
            if (this.OnDragObject && !String.IsNullOrEmpty(this.OnDragMethod))
            {
                // Unlike the linear slider, this passes the slider's game object instead of the
                // drag offset.
                this.OnDragObject.SendMessage(this.OnDragMethod, this.gameObject, SendMessageOptions.RequireReceiver);
            }
        }
    }
    #endregion // Overridden methods
}
