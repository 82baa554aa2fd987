/*
 * A two-state toggle. Each mouse press flips State, copies it into the On flag of the interaction
 * state, broadcasts that state to children as "OnUpdateInteraction", then fires the switch
 * callback. Hover is tracked and broadcast the same way. In a selection group, OnSetSelection
 * turns the toggle on only when the given string equals OnSwitchData, and OnApplySwitchData
 * replaces that string.
 */
using UnityEngine;
using Cyrotor;

[ExecuteInEditMode]
public class AgeControlToggle : AgeControl
{
    public GameObject OnSwitchObject;
    public object OnSwitchDataObject;
    public string OnSwitchMethod = "";
    public string OnSwitchData = "";

    /// <summary>
    /// Serialized so a value set in the inspector is kept; Init copies it into the interaction
    /// state.
    /// </summary>
    [SerializeField]
    bool state = false;

    AgeControlInteractionState interactionState;

    /// <summary>
    /// The setter does nothing when the value is unchanged, so no broadcast is sent for a repeated
    /// value.
    /// </summary>
    public bool State
    {
        get { return state; }
        set
        {
            if (state != value)
            {
                state = value;
                interactionState.On = value;
                NotifyChange();
            }
        }
    }

    public bool Hovered
    {
        get { return (interactionState.Hover); }
        private set
        {
            if (interactionState.Hover != value) interactionState.Hover = value;
        }
    }

    /// <summary>
    /// Runs only once. The serialized state may have been set without the setter, so it is copied
    /// into interactionState.On here; hover is then cleared and the state broadcast.
    /// </summary>
    public override void Init()
    {
        if (!initialized)
        {
            base.Init();
            interactionState.On = State;
            OnResetInteraction();
        }
    }

    public override void MouseEnter(Vector2 cursor)
    {
        if (!Hovered)
        {
            Hovered = true;
            NotifyChange();
        }
        base.MouseEnter(cursor);
    }

    public override void MouseLeave(Vector2 cursor)
    {
        if (Hovered)
        {
            Hovered = false;
            NotifyChange();
        }
        base.MouseLeave(cursor);
    }

    /// <summary>
    /// State flips before the callback, so a receiver that reads State sees the new value.
    /// </summary>
    public override void MouseDown(Vector2 cursor)
    {
        State = !State;

        // Sending message
        if (OnSwitchObject && !string.IsNullOrEmpty(OnSwitchMethod))
            OnSwitchObject.SendMessage(OnSwitchMethod, gameObject, SendMessageOptions.RequireReceiver);

        base.MouseDown(cursor);
    }

    /// <summary>
    /// Outside play mode, each editor render broadcasts the interaction state to the children
    /// again; at play time nothing happens here.
    /// </summary>
    public override void EditorRender(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {
        if (!Application.isPlaying)
        {
            NotifyChange();
        }
    }

    void NotifyChange()
    {
        if (Application.isPlaying)
        {
            var children = AgeTransform.GetChildren();
            for (int i = 0; i < children.Count; i++)
                children[i].gameObject.SendMessage("OnUpdateInteraction", interactionState, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            foreach (Transform child in transform)
                child.SendMessage("OnUpdateInteraction", interactionState, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnApplySwitchData(string callbackData)
    {
        OnSwitchData = callbackData;
        NotifyChange();
    }

    void OnResetInteraction()
    {
        Hovered = false;
        NotifyChange();
    }

    /// <summary>
    /// Exact string equality: with OnSwitchData "Easy", the selection "Easy" turns the toggle on
    /// and "Hard" turns it off.
    /// </summary>
    void OnSetSelection(string newSelection)
    {
        State = (newSelection == OnSwitchData);
    }
}
