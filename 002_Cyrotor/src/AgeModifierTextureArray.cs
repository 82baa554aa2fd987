using UnityEngine;

/// <summary>
/// Animates an AgePrimitive by cycling through an array of textures
/// </summary>
public class AgeModifierTextureArray : AgeModifier 
{
    /// <summary>
    /// Array of textures to animate through
    /// </summary>
    public Texture2D[] TextureArray;
    
    /// <summary>
    /// Picks the texture matching the current animation progress and applies it
    /// </summary>
    protected override void SpecificUpdate()
    {
        // Nothing is sent until the animation has started.
        if(started)
        {
            UpdateTiming();
  
            // The index runs from 0 to Length - 1, and the cast truncates, so 2.9 picks index 2.
            // An empty or null array throws here.
            Texture2D newImage = TextureArray[(int)EvaluateValue(0, TextureArray.Length - 1)];
     
            SendMessage( "OnApplyImage", newImage, SendMessageOptions.DontRequireReceiver);
        }
    }                    
}
