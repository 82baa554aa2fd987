using UnityEngine;

/// <summary>
/// Switches the text of an AgePrimitive based on the control's interaction state
/// </summary>
[ExecuteInEditMode()]
public class AgeModifierLabelSwitch : AgeModifierColor
{
    /// <summary>
    /// Text to apply when control is normal
    /// </summary>
    public string NormalText = string.Empty;
    
    /// <summary>
    /// Text to apply when control is on
    /// </summary>
    public string OnText = string.Empty;
    
    /// <summary>
    /// Broadcasts a text change based on the control's interaction state.
    /// </summary>
    /// <param name="state">Current interaction state</param>
    void OnUpdateInteraction(AgeControl.AgeControlInteractionState state)
    {
        string newText;
     
        // Only the on state picks the text here; hover has no effect on it.
        if (state.On)
            newText = OnText;
        else
            newText = NormalText;
        
        // This goes to every component on this object, and nothing fails if none of them handles
        // OnApplyText.
        SendMessage("OnApplyText", newText, SendMessageOptions.DontRequireReceiver);
    }
}
