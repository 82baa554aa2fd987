using UnityEngine;

/// <summary>
/// Applies a rotation to an AgeRect 
/// </summary>
public class AgeModifierRotation : AgeModifier {
    
    /// <summary>
    /// Start tilt angle
    /// </summary>
    public float StartTiltAngle = 0;
    
    /// <summary>
    /// Final tilt angle
    /// </summary>
    public float EndTiltAngle = 0;
             
    /// <summary>
    /// Applies the modified TiltAngle
    /// </summary>
    protected override void SpecificUpdate()
    {
        // The tilt is only written when LocalMatrix is set; otherwise the angle stays as it is.
        if (AgeTransform != null && AgeTransform.LocalMatrix)
        {        
            AgeTransform.TiltAngle = EvaluateValue(StartTiltAngle, EndTiltAngle);      
            
        }  
    }  
}
