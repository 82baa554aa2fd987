using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlSlider : AgeControl
{
    /// <summary>
    /// Each callback fires only when both the object and the method name are set. Delivery uses
    /// RequireReceiver, so a target without that method produces an error.
    /// </summary>
    public string OnArmMethod = string.Empty;
    public GameObject OnArmObject;
    public string OnArmData = string.Empty;
    public object OnArmDataObject;

    public string OnReleaseMethod = string.Empty;
    public GameObject OnReleaseObject;
    public string OnReleaseData = string.Empty;
    public object OnReleaseDataObject;

    public string OnDragMethod = string.Empty;
    public GameObject OnDragObject;
    public string OnDragData = string.Empty;
    public object OnDragDataObject;

    #region Serialized
    [SerializeField]
    protected float currentValue = 0.0f;

    [SerializeField]
    private float minValue = 0.0f;
    [SerializeField]
    private float maxValue = 0.0f;
    [SerializeField]
    private float increment = 0.0f;
    [SerializeField]
    private string valueFormat;

    /// <summary>
    /// Holds the Hover and On flags, sent whole to children through OnUpdateInteraction.
    /// </summary>
    private AgeControl.AgeControlInteractionState interactionState;

    #endregion // Serialized

    #region Public properties

    public bool Armed
    {
        get
        {
            return this.interactionState.On;
        }

        private set
        {
            if (this.interactionState.On != value)
            {
                this.interactionState.On = value;
            }
        }
    }

    // Because there is no callback for upper entities we need this
    public bool Hovered
    {
        get
        {
            return this.interactionState.Hover;
        }

        private set
        {
            if (this.interactionState.Hover != value)
            {
                this.interactionState.Hover = value;
            }
        }
    }

    /// <summary>
    /// Clamps to [MinValue, MaxValue] even though the comment below says otherwise. The slider is
    /// placed so that its centre sits at the matching fraction of the parent width. If MinValue
    /// equals MaxValue, the position divides by zero.
    /// </summary>
    public virtual float CurrentValue
    {
        get
        {
            return this.currentValue;
        }

        set
        {
            if (currentValue != value)
            {
                // Note: we do not test against minimum and maximum value since we
                // need to be able to set bigger value we would not have found in here
                // (in fact, min/max values are not mandatory)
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

                // For example, with a 0..100 range, a 200 px parent and a 20 px knob, a value of
                // 25 gives X = 50 - 10 = 40.
                this.AgeTransform.X = (this.CurrentValue - this.MinValue) / (this.MaxValue - this.MinValue) * this.AgeTransform.GetParent().Width - 0.5f * this.AgeTransform.Width;

                // Because this outside controller does class the underlying structure (the container is rounding the value)
                // OnApplyText, we need to do just the same here
                float displayValue = this.CurrentValue;
                // The displayed value snaps to Increment measured from MinValue. For example, Min
                // 3, Inc 5, value 14 gives 3 + 5 * round(2.2) = 13.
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
                            // The default format prints whole numbers only. For example, 7.6 shows
                            // as "8".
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

    public float Increment
    {
        get
        {
            return this.increment;
        }

        set
        {
            if (this.increment != value)
            {
                this.increment = value;
            }
        }
    }

    public float MinValue
    {
        get
        {
            return this.minValue;
        }

        set
        {
            if (this.minValue != value)
            {
                this.minValue = value;
            }
        }
    }

    public float MaxValue
    {
        get
        {
            return this.maxValue;
        }

        set
        {
            if (this.maxValue != value)
            {
                this.maxValue = value;
            }
        }
    }

    public string ValueFormat
    {
        get
        {
            return this.valueFormat;
        }

        set
        {
            if (this.valueFormat != value)
            {
                this.valueFormat = value;
            }
        }
    }
    #endregion // Serialized and public properties

    #region Overridden methods

    public override void MouseEnter(Vector2 cursor)
    {
        if (!this.Hovered)
        {
            this.Hovered = true;
            this.NotifyChange();
        }

        base.MouseEnter(cursor);
    }

    // Don't need to check for mouse position, we shall come from a child
    public override void MouseLeave(Vector2 cursor)
    {
        if (this.Hovered)
        {
            this.Hovered = false;
            this.NotifyChange();
        }

        base.MouseLeave(cursor);
    }

    /// <summary>
    /// Arming requires a prior MouseEnter. A press that arrives without hover is ignored.
    /// </summary>
    public override void MouseDown(Vector2 cursor)
    {
        if (this.Hovered)
        {
            // Call the optional OnArm method if needed
            if (this.OnArmObject && !String.IsNullOrEmpty(this.OnArmMethod))
            {
                this.OnArmObject.SendMessage(this.OnArmMethod, this.gameObject, SendMessageOptions.RequireReceiver);
            }

            this.Armed = true;
            this.NotifyChange();
        }
    }

    /// <summary>
    /// Releases and snaps even when the slider was not armed.
    /// </summary>
    public override void MouseUp(Vector2 cursor)
    {
        // Make sure we are snaped on an increment if such is setup
        if (this.increment > 0.0f)
        {
            this.CurrentValue = this.MinValue + this.Increment * Mathf.Round((this.CurrentValue - this.MinValue) / this.Increment);
        }

         // Call the optional OnRelease method if needed
        if (this.OnReleaseObject && !String.IsNullOrEmpty(this.OnReleaseMethod))
        {
            this.OnReleaseObject.SendMessage(this.OnReleaseMethod, this.gameObject, SendMessageOptions.RequireReceiver);
        }

        this.Armed = false;
        this.NotifyChange();
    }

    /// <summary>
    /// The knob moves first and the value is read back from its new centre, so the value follows
    /// the pointer. The setter then clamps the value and repositions the knob onto the valid range.
    /// </summary>
    public override void MouseDrag(Vector2 offset)
    {
        if (this.Armed)
        {
            // We need things that have location since the X is changed -- not pretty nice but its' cool - only the cursor is changed and not the whole context
            this.AgeTransform.X += offset.x;

            // Some C# properties would be nice - does nothing is max and min are the same value, in which case only the cursors values are considered
            // We could check for available precision here etc. but CPU would suffer - It's up to the control CONFIGURATION to ensure its coherence
            this.CurrentValue = this.MinValue + (this.AgeTransform.X + 0.5f * this.AgeTransform.Width) / this.AgeTransform.GetParent().Width * (this.MaxValue - this.MinValue);

            // Call the optional OnDrag method if needed
            if (this.OnDragObject && !String.IsNullOrEmpty(this.OnDragMethod))
            {
                this.OnDragObject.SendMessage(this.OnDragMethod, offset, SendMessageOptions.RequireReceiver);
            }
        }
    }

    /// <summary>
    /// In the editor, child visuals are refreshed on every render, because no input events occur
    /// there.
    /// </summary>
    public override void EditorRender(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {
        // Force dependancies update if change value at edition time
        if (!Application.isPlaying)
        {
            this.NotifyChange();
        }
    }
    #endregion // Overridden methods

    #region Nested interventions
    private void NotifyChange()
    {
        if (Application.isPlaying)
        {
            List<AgeTransform> transforms = this.AgeTransform.GetChildren();
            for (int i = 0; i < transforms.Count; ++i)
            {
                transforms[i].gameObject.SendMessage("OnUpdateInteraction", this.interactionState, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            // We may also have to update the siblings since we rely on its root to raise an event
            // for dependancies and siblings might be child of other siblings...
            foreach (Transform childTransform in this.transform)
            {
                childTransform.SendMessage("OnUpdateInteraction", this.interactionState, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    #endregion // Nested interventions

    private void OnApplyActivateData(string callbackData)
    {
        this.OnArmData = callbackData;
    }

    private void OnApplyDragData(string dragData)
    {
        this.OnDragData = dragData;
    }

    #region OnSendMessage
    /// <summary>
    /// Message receiver that clears hover and arm without firing the OnRelease callback.
    /// </summary>
    private void OnResetInteraction()
    {
        this.Hovered = false;
        this.Armed = false;
        this.NotifyChange();
    }
    #endregion // OnSendMessage
}
