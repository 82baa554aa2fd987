using UnityEngine;

/// <summary>
/// Animates an AgeRect by modifying its local position
/// </summary>
public class AgeModifierPosition : AgeModifier {
    /// <summary>
    /// True if the X-Position of the rect should be animated.
    /// </summary>
    public bool AnimateX = false;
    
    /// <summary>
    /// Initial X position when the animation starts.
    /// </summary>
    public float StartX;
    
    /// <summary>
    /// Final X position when the animation ends.
    /// </summary>
    public float EndX;
    
    /// <summary>
    /// True if the Y-Position of the rect should be animated.
    /// </summary>
    public bool AnimateY = false;
    
    /// <summary>
    /// Initial Y position when the animation starts.
    /// </summary>
    public float StartY;
    
    /// <summary>
    /// Final Y position when the animation ends.
    /// </summary>
    public float EndY;
    
    /// <summary>
    /// True if the width of the rect should be animated.
    /// </summary>
    public bool AnimateWidth = false;
    
    /// <summary>
    /// Initial width when the animation starts.
    /// </summary>
    public float StartWidth;
    
    /// <summary>
    /// Final width when the animation ends.
    /// </summary>
    public float EndWidth;
    
    /// <summary>
    /// True if the height of the rect should be animated.
    /// </summary>
    public bool AnimateHeight = false;

    /// <summary>
    /// Initial height when the animation starts.
    /// </summary>
    public float StartHeight;
    
    /// <summary>
    /// Final height when the animation ends.
    /// </summary>
    public float EndHeight;
    
    /// <summary>
    /// Awake function is called prior to executing Start method and after other user objects are created
    /// </summary>
    protected override void Awake()
    {
        // The base setup runs before the values below are rescaled.
        base.Awake();

        // If not a fixed size, scale HD resources
        if(AgeUtils.HighDefinition && !AgeTransform.FixedSize)
        {
            // Start and end values are scaled and rounded together so both ends stay whole pixels.
            // For example, a factor of 1.5 turns 11 into 16.5, which Mathf.Round makes 16 because
            // halves round to even.
            StartX = Mathf.Round(AgeUtils.HighDefinitionFactor * StartX);
            EndX = Mathf.Round(AgeUtils.HighDefinitionFactor * EndX);
            StartY = Mathf.Round(AgeUtils.HighDefinitionFactor * StartY);
            EndY = Mathf.Round(AgeUtils.HighDefinitionFactor * EndY);
            StartWidth = Mathf.Round(AgeUtils.HighDefinitionFactor * StartWidth);
            EndWidth = Mathf.Round(AgeUtils.HighDefinitionFactor * EndWidth);
            StartHeight = Mathf.Round(AgeUtils.HighDefinitionFactor * StartHeight);
            EndHeight = Mathf.Round(AgeUtils.HighDefinitionFactor * EndHeight);
        }
    }

    /// <summary>
    /// Calculates and applies the modified position of the AgeTransform
    /// </summary>
    protected override void SpecificUpdate()
    {
        // The rect is copied, edited and written back whole, so components that are not animated
        // keep their current values.
        if(AgeTransform != null)
        {
            Rect modifiedPosition = AgeTransform.Position;
            
            // The int cast truncates toward zero, so 10.9 becomes 10.
            if(AnimateX)
                modifiedPosition.x = (int)EvaluateValue(StartX, EndX);
            
            if(AnimateY)
                modifiedPosition.y = (int)EvaluateValue(StartY, EndY);
            
            if(AnimateWidth)
                modifiedPosition.width = (int)EvaluateValue(StartWidth, EndWidth);
            
            if(AnimateHeight)
                modifiedPosition.height = (int)EvaluateValue(StartHeight, EndHeight);
            
            // Rect is a struct, so the edits only take effect once it is assigned back.
            AgeTransform.Position = modifiedPosition;
        }
    }
}
