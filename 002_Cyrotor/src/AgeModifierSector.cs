using UnityEngine;

/// <summary>
/// Animates a sector
/// </summary>
public class AgeModifierSector : AgeModifier 
{
    /// <summary>
    /// Should the MinAngle be animated
    /// </summary>
    public bool AnimateMinAngle;
    
    /// <summary>
    /// Starting MinAngle
    /// </summary>
    public float StartMinAngle;
    
    /// <summary>
    /// Ending MinAngle
    /// </summary>
    public float EndMinAngle;
    
    /// <summary>
    /// Should the MaxAngle be animated
    /// </summary>
    public bool AnimateMaxAngle;

    /// <summary>
    /// Starting MaxAngle
    /// </summary>
    public float StartMaxAngle;
    
    /// <summary>
    /// Ending MaxAngle
    /// </summary>
    public float EndMaxAngle;
    
    /// <summary>
    /// Should the MinRadius be animated
    /// </summary>
    public bool AnimateMinRadius;
    
    /// <summary>
    /// Starting MinRadius
    /// </summary>
    public float StartMinRadius;
    
    /// <summary>
    /// Ending MinRadius
    /// </summary>
    public float EndMinRadius;

    /// <summary>
    /// Should the MaxRadius be animated
    /// </summary>
    public bool AnimateMaxRadius;

    /// <summary>
    /// Starting MaxRadius
    /// </summary>
    public float StartMaxRadius;
    
    /// <summary>
    /// Ending MaxRadius
    /// </summary>
    public float EndMaxRadius;

    /// <summary>
    /// Sends the animated sector values to the primitive
    /// </summary>
    protected override void SpecificUpdate()
    {
        // Angles are rounded to whole degrees before sending, but radii are sent unrounded.
        if(AnimateMinAngle) 
            SendMessage( "OnApplyMinAngle", Mathf.Round(EvaluateValue(StartMinAngle, EndMinAngle)), SendMessageOptions.DontRequireReceiver);

        if(AnimateMaxAngle)
            SendMessage( "OnApplyMaxAngle", Mathf.Round(EvaluateValue(StartMaxAngle, EndMaxAngle)), SendMessageOptions.DontRequireReceiver);
                
         // On AgePrimitiveArc both radius messages set the same Radius. If both are animated, the
         // MaxRadius message is sent last and its value is the one kept.
         if(AnimateMinRadius)
            SendMessage( "OnApplyMinRadius", EvaluateValue(StartMinRadius, EndMinRadius), SendMessageOptions.DontRequireReceiver);

        if(AnimateMaxRadius)
            SendMessage( "OnApplyMaxRadius", EvaluateValue(StartMaxRadius, EndMaxRadius), SendMessageOptions.DontRequireReceiver);
    }
}
