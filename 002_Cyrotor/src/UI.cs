/*
 * Provides overlay UI controls that sit on AgeTransform components and handle cursor and key
 * input. The base AgeControl handles each input event by passing it to the nearest ancestor
 * control when PropagateInteraction is set, so unhandled input bubbles up the parent chain. The
 * button and drag-area subclasses keep hover and pressed flags in an AgeControlInteractionState.
 * They broadcast these flags to their direct children as "OnUpdateInteraction", and they fire
 * callbacks by sending a configured method name to a configured GameObject. A press takes effect
 * only in order: MouseDown arms only while hovered, and release or drag acts only on an armed
 * control.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


[ExecuteInEditMode]
[RequireComponent (typeof(AgeTransform))]
public class AgeControl : MonoBehaviour
{
    /// <summary>
    /// Flags sent to child objects: Hover is set while the cursor is over the control, and On is
    /// set between an accepted press and the next release.
    /// </summary>
    public struct AgeControlInteractionState
    {
        public bool Hover;
        public bool On;
    }

    /// <summary>
    /// Set by Init so that later calls to Init find it already true.
    /// </summary>
    protected bool initialized = false;
    /// <summary>
    /// Cached in Awake and returned by the AgeTransform property only while the application is
    /// playing.
    /// </summary>
    private AgeTransform privateTransform = null;


    /// <summary>
    /// Tests the point against AgeTransform.Position, so the cursor must be in that rect's
    /// coordinate space; subclasses can narrow the region.
    /// </summary>
    public virtual bool Contains (Vector2 localCursorPos)
    {
        return AgeTransform.Position.Contains (localCursorPos);
    }

    public virtual void FocusGain ()
    {
    }

    public virtual void FocusLoss ()
    {
    }

    public virtual void Init ()
    {
        if (!initialized)
        {
            initialized = true;
        }
    }
    
    /// <summary>
    /// Every input handler in this class follows this pattern. It forwards to the nearest ancestor
    /// control only when propagation is on, and drops the event when there is no ancestor. The
    /// ancestor can forward again, so one event can climb to the root.
    /// </summary>
    public virtual void KeyDown ()
    {
        if (PropagateInteraction)
        {
            AgeControl control = FindParentControl ();
            if (control != null)
            {
                control.KeyDown ();
            }
        }
    }

    public virtual void KeyInput ()
    {
        if (PropagateInteraction)
        {
            AgeControl control = FindParentControl ();
            if (control != null)
            {
                control.KeyInput ();
            }
        }
    }

    public virtual void MouseEnter (Vector2 cursor)
    {
        if (PropagateInteraction)
        {
            AgeControl control = FindParentControl ();
            if (control != null)
            {
                control.MouseEnter (cursor);
            }
        }
    }

    /// <summary>
    /// Unlike the other events, leave is passed up only when the cursor is also outside the
    /// parent's global rect. Moving from a child into its parent's area therefore does not take
    /// hover away from the parent.
    /// </summary>
    public virtual void MouseLeave (Vector2 cursor)
    {
        if (PropagateInteraction)
        {
            AgeControl control = FindParentControl ();
            if (control != null)
            {
                Rect controlRect;
                control.AgeTransform.ComputeGlobalPosition (out controlRect);
                if (!controlRect.Contains (cursor))
                {
                    control.MouseLeave (cursor);
                }
            }
        }
    }

    public virtual void MouseDrag (Vector2 offset)
    {
        if (PropagateInteraction)
        {
            AgeControl control = FindParentControl ();
            if (control != null)
            {
                control.MouseDrag (offset);
            }
        }
    }

    public virtual void MouseDown (Vector2 cursor)
    {
        if (PropagateInteraction)
        {
            AgeControl control = FindParentControl ();
            if (control != null)
            {
                control.MouseDown (cursor);
            }
        }
    }

    public virtual void MouseUp (Vector2 cursor)
    {
        if (PropagateInteraction)
        {
            AgeControl control = FindParentControl ();
            if (control != null)
            {
                control.MouseUp (cursor);
            }
        }
    }

    public virtual void MouseWheel (float increment)
    {
        if (PropagateInteraction)
        {
            AgeControl control = FindParentControl ();
            if (control != null)
            {
                control.MouseWheel (increment);
            }
        }
    }

    public virtual void OnPositionRecomputed ()
    {
    }

    public virtual void EditorRender (AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {
    }

    public virtual void UpdateFocused ()
    {
    }


    protected virtual void Awake ()
    {
        privateTransform = GetComponent<AgeTransform> ();
    }

    /// <summary>
    /// Starts at the parent, so it never returns this control. It skips ancestors without an
    /// AgeControl and returns null once GetParent runs out.
    /// </summary>
    protected AgeControl FindParentControl ()
    {
        AgeTransform parent = AgeTransform.GetParent ();
        AgeControl control = null;

        bool stop = false;
        while (parent && !stop)
        {
            control = parent.AgeControl;
            if (control != null)
            {
                stop = true;
            }
            else
            {
                parent = parent.GetParent ();
            }
        }

        return control;
    }

    /// <summary>
    /// Switches forwarding off for all later events on this control; only the public setter turns
    /// it back on.
    /// </summary>
    protected void OnDontPropagateInteraction ()
    {
        PropagateInteraction = false;
    }

    /// <summary>
    /// Init runs here, after Awake has cached the transform.
    /// </summary>
    protected void Start ()
    {
        Init ();
    }


    /// <summary>
    /// In play mode this returns the cached component; otherwise it calls GetComponent on every
    /// access. The private setter discards any value given to it.
    /// </summary>
    public AgeTransform AgeTransform
    {
        get
        {
            if (Application.isPlaying)
                return privateTransform;
            else
                return GetComponent<AgeTransform> ();
        }
        private set
        {
        }
    }

    /// <summary>
    /// Returns false here; subclasses can override it.
    /// </summary>
    public virtual bool IsKeyExclusive
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// The serialized backing field defaults to true, so controls bubble input unless this is
    /// turned off.
    /// </summary>
    public bool PropagateInteraction
    {
        get
        {
            return propagateInteraction;
        }
        set
        {
            if (value != propagateInteraction)
            {
                propagateInteraction = value;
            }
        }
    }

    [SerializeField]
    bool propagateInteraction = true;
}

[ExecuteInEditMode]
// This type defines the most basic overlay interaction element as part of a parent-child chain
// of Unity gameobjects within an overlay hierarchy.  This control supports an on and off state.
public class AgeControlButton : AgeControl
{
    /// <summary>
    /// Receives OnActivateMethod with the button's gameObject as parameter; nothing fires unless
    /// both this object and the method name are set.
    /// </summary>
    public GameObject OnActivateObject;
    public object OnActivateDataObject;
    public GameObject OnDoubleClickObject;
    public object OnDoubleClickDataObject;
    // repeating button
    public bool RepeatingButton;
    
    public string OnActivateMethod = string.Empty;
    public string OnActivateData = string.Empty;
    public string OnDoubleClickMethod = string.Empty;
    public string OnDoubleClickData = string.Empty;
    public float RepeatingStartDelay = 1.0f;        // set the delay to start repeating
    public float RepeatingPeriod = 0.1f;            // time delay between repetitions
    /// <summary>
    /// Largest gap, in seconds, between two accepted presses that still counts as a double click.
    /// </summary>
    public float DoubleClickDelay = 0.3f;

    /// <summary>
    /// A struct, so each SendMessage passes a copy of the flags as they were at that moment.
    /// </summary>
    AgeControl.AgeControlInteractionState interactionState;

    // repeating button
    float repeatingStartCounter = 0;
    float repeatingPeriodCounter = 0;

    
    /// <summary>
    /// Time of the last single press, built as DateTime.MinValue plus realtimeSinceStartup seconds;
    /// MinValue means no first click is pending.
    /// </summary>
    System.DateTime timeSinceLastClick = DateTime.MinValue;
    
    /// <summary>
    /// The setter writes only on change; callers send NotifyChange themselves.
    /// </summary>
    public bool Hovered
    {
        get
        {
            return interactionState.Hover;
        }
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
        get
        {
            return interactionState.On;
        }
        private set
        {
            if (interactionState.On != value)
            {
                interactionState.On = value;
            }
        }
    }

    /// <summary>
    /// Overwrites OnActivateData with the given string.
    /// </summary>
    void OnApplyActivateData (string callbackData)
    {
        OnActivateData = callbackData;
    }

    /// <summary>
    /// Hover is set and broadcast only on the first entry; the event is then passed up through the
    /// base class.
    /// </summary>
    public override void MouseEnter (Vector2 cursor)
    {
        if (!Hovered)
        {
            Hovered = true;
            NotifyChange ();
        }

        base.MouseEnter (cursor);
    }

    public override void MouseLeave (Vector2 cursor)
    {
        if (Hovered)
        {
            Hovered = false;
            NotifyChange ();
        }

        base.MouseLeave (cursor);
    }

    /// <summary>
    /// Presses are ignored unless hovered and are not passed to the parent. Example with the 0.3
    /// delay: a press at 10.0s is stored, and a press at 10.2s gives 0.2 &lt; 0.3, so the
    /// double-click message is sent and the timestamp reset. A press at 10.4s then starts a new
    /// pair instead of a triple. The button is armed on both presses, so a double click also yields
    /// two activations on release. The repeat counters restart so hold timing counts from this
    /// press.
    /// </summary>
    public override void MouseDown (Vector2 cursor)
    {
        if (Hovered)
        {
            DateTime timeMouseDown = DateTime.MinValue.AddSeconds(Time.realtimeSinceStartup);
            TimeSpan timeInterval = timeMouseDown - timeSinceLastClick;
            float intervalSeconds = (float)timeInterval.TotalSeconds;

            if (OnDoubleClickObject != null && !string.IsNullOrEmpty (OnDoubleClickMethod) && intervalSeconds < DoubleClickDelay)
            {
                OnDoubleClickObject.SendMessage (OnDoubleClickMethod, this.gameObject, SendMessageOptions.RequireReceiver);
                timeSinceLastClick = DateTime.MinValue;
            }
            else
            {
                timeSinceLastClick = timeMouseDown;
            }
            Armed = true;
            NotifyChange ();
            // repeating button
            if (RepeatingButton)
            {
                repeatingStartCounter = 0.0f;
                repeatingPeriodCounter = 0.0f;
            }
        }
    }

    /// <summary>
    /// Activation needs the cursor still over the button, so a release after moving off cancels.
    /// Armed is cleared and broadcast on every release, and the event is not passed up.
    /// </summary>
    public override void MouseUp (Vector2 cursor)
    {
        if (Hovered && Armed)
        {
            if (OnActivateObject != null &&
                !string.IsNullOrEmpty (OnActivateMethod))
            {
                OnActivateObject.SendMessage (OnActivateMethod, this.gameObject, SendMessageOptions.RequireReceiver);
            }
        }
        Armed = false;
        NotifyChange ();

    }

    /// <summary>
    /// Outside play mode this rebroadcasts the state on each editor render so child elements show
    /// it.
    /// </summary>
    public override void EditorRender (AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {
        if (Application.isPlaying == false)
        {
            NotifyChange ();
        }
    }
    
    
    /// <summary>
    /// With the defaults, the counters add Time.deltaTime until the start counter reaches 1.0. Then
    /// each firing comes on the frame after the period counter reaches 0.1, so the real gap is
    /// about one frame longer than RepeatingPeriod. Armed is not checked here; the counters are
    /// reset only by MouseDown.
    /// </summary>
    public override void UpdateFocused()
    {
        base.UpdateFocused();
        
        // repeating button
        if (!RepeatingButton)
            return;

        // Wait until the hold period for the repeat rate start
        if (repeatingStartCounter < RepeatingStartDelay)
        {
            repeatingStartCounter += Time.deltaTime;
        }
        else
        {
            // then wait until the repeating period has expired
            if (repeatingPeriodCounter < RepeatingPeriod)
            {
                repeatingPeriodCounter += Time.deltaTime;
            }
            else
            {
                // Then fire off the button press
                if (OnActivateObject != null && !string.IsNullOrEmpty(OnActivateMethod))
                {
                    OnActivateObject.SendMessage(OnActivateMethod, this.gameObject, SendMessageOptions.RequireReceiver);
                }

                // and start returning the period counter again
                repeatingPeriodCounter = 0.0f;
            }
        }
    }
    

    /// <summary>
    /// Only direct children receive the message: the AgeTransform child list in play mode, or Unity
    /// Transform children in edit mode. DontRequireReceiver lets children without a handler ignore
    /// it.
    /// </summary>
    private void NotifyChange ()
    {
        if (Application.isPlaying == true)
        {
            List<AgeTransform> children = AgeTransform.GetChildren ();
            for (int i = 0; i < children.Count; ++i)
            {
                children[i].gameObject.SendMessage ("OnUpdateInteraction", interactionState, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            foreach (Transform child in transform)
            {
                child.SendMessage ("OnUpdateInteraction", interactionState, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Clears hover, pressed and the pending click time, then broadcasts; the repeat counters are
    /// left as they are.
    /// </summary>
    private void OnResetInteraction ()
    {
        Hovered = false;
        Armed = false;
        timeSinceLastClick = DateTime.MinValue;
        NotifyChange ();
    }
}

// Specialization of button-type overlay interaction item with a radial region as it's activation region.
[ExecuteInEditMode]
public class AgeControlButtonRadial : AgeControlButton
{
    public AgePrimitiveSector ReferenceSector;

    /// <summary>
    /// After the rectangle test, the cursor is mapped into the sector's unit circle. x becomes
    /// -1..1 across the sector width, and y is flipped so up is positive. Example with the control
    /// at (0,0) and a 100x100 sector: cursor (50,0) gives (0,1) at 0 degrees, and cursor (100,50)
    /// gives (1,0) at 90 degrees. Angles therefore run clockwise from the top.
    /// </summary>
    public override bool Contains (Vector2 localCursorPos)
    {
        if (!base.Contains (localCursorPos))
        {
            return false;
        }

        // Without a sector the rectangle test alone decides.
        if (ReferenceSector == null)
        {
            return AgeTransform.Position.Contains (localCursorPos);
        }

        localCursorPos.x -= AgeTransform.Position.x;
        localCursorPos.x -= ReferenceSector.AgeTransform.Width * 0.5f;

        localCursorPos.y -= AgeTransform.Position.y;
        localCursorPos.y = ReferenceSector.AgeTransform.Height - localCursorPos.y - ReferenceSector.AgeTransform.Height * 0.5f;


        localCursorPos.x /= ReferenceSector.AgeTransform.Width * 0.5f;
        localCursorPos.y /= ReferenceSector.AgeTransform.Height * 0.5f;

        float mag = Mathf.Sqrt (localCursorPos.x * localCursorPos.x + localCursorPos.y * localCursorPos.y);
        // MinRadius and MaxRadius are in the same normalized units, where 1 is the sector's edge.
        if (mag < ReferenceSector.MinRadius || mag > ReferenceSector.MaxRadius || mag > 1.0f)
        {
            return false;
        }

        // Acos alone only yields 0..180 degrees, so the sign of y picks the lower half.
        float theta = Mathf.Acos (localCursorPos.x / mag);

        if (localCursorPos.y < 0.0f)
        {
            theta = -theta;
        }

        theta *= Mathf.Rad2Deg;
        theta = 90.0f - theta;
        // Turns the clockwise-from-top angle into the range [0, 360) before it is compared.
        theta = Mathf.Repeat (theta + 360.0f, 360.0f);


        // An inclusive range test in degrees against the sector's limits.
        if (theta < ReferenceSector.MinAngle || theta > ReferenceSector.MaxAngle)
        {
            return false;
        }

        return true;
    }
}

// Another type of overlay interaction control used for dragging elements; for instance
// a window in an overlay optionally inherits from this type in order to capture drag behavior.
// Unless overridden, it defines part of the base interaction set for most overlay elements.
[ExecuteInEditMode]
public class AgeControlDragArea : AgeControl
{
    public GameObject OnDragStartedObject;
    public object OnDragStartedDataObject;
    public GameObject OnDragMovedObject;
    public object OnDragMovedDataObject;
    public GameObject OnDragCompletedObject;
    public object OnDragCompletedDataObject;

    public string OnDragStartedMethod = string.Empty;
    public string OnDragStartedData = string.Empty;
    public string OnDragMovedMethod = string.Empty;
    public string OnDragMovedData = string.Empty;
    public string OnDragCompletedMethod = string.Empty;
    public string OnDragCompletedData = string.Empty;

    /// <summary>
    /// Broadcast to children the same way as in the button.
    /// </summary>
    AgeControl.AgeControlInteractionState interactionState;

    /// <summary>
    /// Set by the first MouseDrag after arming and cleared on release or reset.
    /// </summary>
    bool dragging = false;
    /// <summary>
    /// Last position seen by OnPositionRecomputed, used to send the parent notice only when the
    /// position actually changes.
    /// </summary>
    Rect oldPosition;

    public bool Hovered
    {
        get
        {
            return interactionState.Hover;
        }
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
        get
        {
            return interactionState.On;
        }
        private set
        {
            if (interactionState.On != value)
            {
                interactionState.On = value;
            }
        }
    }

    /// <summary>
    /// Callbacks fire only on a real change and only while Armed: started on entering a drag and
    /// completed on leaving it.
    /// </summary>
    public bool Dragging
    {
        get
        {
            return dragging;
        }
        private set
        {
            if (dragging != value)
            {
                dragging = value;

                if (dragging == true && Armed == true)
                {
                    if (OnDragStartedObject != null && 
                        !string.IsNullOrEmpty (OnDragStartedMethod))
                    {
                        OnDragStartedObject.SendMessage (OnDragStartedMethod, this.gameObject, SendMessageOptions.RequireReceiver);
                    }
                }
                else if (dragging == false && Armed == true)
                {
                    if (OnDragCompletedObject != null &&
                        !string.IsNullOrEmpty(OnDragCompletedMethod))
                    {
                        OnDragCompletedObject.SendMessage (OnDragCompletedMethod, this.gameObject, SendMessageOptions.RequireReceiver);
                    }
                }
            }
        }
    }

    public override void MouseEnter (Vector2 cursor)
    {
        if (!Hovered)
        {
            Hovered = true;
            NotifyChange ();
        }
        base.MouseEnter (cursor);
    }

    public override void MouseLeave (Vector2 cursor)
    {
        if (Hovered)
        {
            Hovered = false;
            NotifyChange ();
        }
        base.MouseLeave (cursor);
    }

    /// <summary>
    /// Arms only while hovered; dragging waits for MouseDrag, and the press is not passed up.
    /// </summary>
    public override void MouseDown (Vector2 cursor)
    {
        if (Hovered)
        {
            Armed = true;
            NotifyChange ();
        }
    }

    /// <summary>
    /// Dragging is cleared while Armed is still true, so the completed callback fires before
    /// disarming.
    /// </summary>
    public override void MouseUp (Vector2 cursor)
    {
        if (Armed && Dragging == true)
        {
            Dragging = false;
        }

        Armed = false;

        NotifyChange ();
    }

    /// <summary>
    /// The first drag after arming starts the drag, and only Armed is checked, so the cursor may
    /// have left the area. Each offset is added to X and Y as a per-event delta. An anchored
    /// transform attached left or right keeps only vertical motion, for example (5,3) moves by
    /// (0,3). Otherwise, attached top or bottom keeps only horizontal motion. The moved callback
    /// receives the adjusted offset.
    /// </summary>
    public override void MouseDrag (Vector2 offset)
    {
        if (Armed && !Dragging)
        {
            Dragging = true;
        }
        
        if (Dragging)
        {
            if (AgeTransform.Anchored) //calculate movement extent based on what the window is attached to.
            {
                if (AgeTransform.AttachLeft || AgeTransform.AttachRight)
                {
                    offset.x = 0.0f;
                }
                else if (AgeTransform.AttachTop || AgeTransform.AttachBottom)
                {
                    offset.y = 0.0f;
                }
            }
            
            AgeTransform.X += offset.x;
            AgeTransform.Y += offset.y;
            
            if (OnDragMovedObject != null && 
                !string.IsNullOrEmpty(OnDragMovedMethod))
            {
                OnDragMovedObject.SendMessage(OnDragMovedMethod, offset, SendMessageOptions.RequireReceiver);
            }
        }
    }

    /// <summary>
    /// On a change in play mode the parent gameObject gets "OnRaisePositionRecomputed". The new
    /// position is stored in both modes.
    /// </summary>
    public override void OnPositionRecomputed()
    {
        base.OnPositionRecomputed();
        if (oldPosition != AgeTransform.Position)
        {
            if (Application.isPlaying == true)
            {
                AgeTransform.GetParent().SendMessage("OnRaisePositionRecomputed", SendMessageOptions.DontRequireReceiver);
            }
            oldPosition = AgeTransform.Position;
        }
    }

    /// <summary>
    /// Outside play mode this rebroadcasts the state on each editor render.
    /// </summary>
    public override void EditorRender (AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {
        if (Application.isPlaying == false)
        {
            NotifyChange ();
        }
    }

    /// <summary>
    /// Same child broadcast as in the button: direct children only, and receivers are optional.
    /// </summary>
    private void NotifyChange ()
    {
        if (Application.isPlaying == true)
        {
            List<AgeTransform> children = AgeTransform.GetChildren ();
            for (int i = 0; i < children.Count; ++i)
            {
                children[i].gameObject.SendMessage ("OnUpdateInteraction", interactionState, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            foreach (Transform child in transform)
            {
                child.SendMessage ("OnUpdateInteraction", interactionState, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Armed is cleared before Dragging, so the Dragging setter fires no drag callback during a
    /// reset.
    /// </summary>
    private void OnResetInteraction ()
    {
        Hovered = false;
        Armed = false;
        Dragging = false;
        NotifyChange ();
    }
}
