using UnityEngine;

/// <summary>
/// Applies a scale to an AgeRect 
/// </summary>
public class AgeModifierScale : AgeModifier {
    /// <summary>
    /// Start scale
    /// </summary>
    public float StartScale = 0;
    
    /// <summary>
    /// Final scale
    /// </summary>
    public float EndScale = 1;
    
    /// <summary>
    /// Applies the modified uniform scale to the AgeTransform
    /// </summary>
    protected override void SpecificUpdate()
    {
        // The same scale applies to both axes. With the defaults the element grows from 0 to full
        // size.
        if(AgeTransform != null)
            AgeTransform.UniformScale = EvaluateValue(StartScale, EndScale);       
    }  
}
