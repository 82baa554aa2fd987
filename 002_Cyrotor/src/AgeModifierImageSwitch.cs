using UnityEngine;

/// <summary>
/// Switches the image of an AgePrimitive based on the control's interaction state
/// </summary>
[ExecuteInEditMode()]
public class AgeModifierImageSwitch : AgeModifierColor
{
    /// <summary>
    /// Image to apply when the control is normal
    /// </summary>
    public Texture2D NormalImage;

    /// <summary>
    /// Image to apply when the control is hovered
    /// </summary>
    public Texture2D HoverImage;

    /// <summary>
    /// Image to apply when the control is on
    /// </summary>
    public Texture2D OnImage;

    /// <summary>
    /// Image to apply when the control is both hovered and on
    /// </summary>
    public Texture2D HoverOnImage;

    /// <summary>
    /// Adds all the switchable images to the atlas.
    /// </summary>
    void OnBuildAtlas(AgeAtlas atlas)
    {
        // Each image that is set is added to the atlas under this object's name. Empty slots are
        // skipped, so a state with no image adds nothing.
        if (NormalImage != null)
            atlas.AddTexture(NormalImage, name);

        if (HoverImage != null)
            atlas.AddTexture(HoverImage, name);

        if (OnImage != null)
            atlas.AddTexture(OnImage, name);

        if (HoverOnImage != null)
            atlas.AddTexture(HoverOnImage, name);
    }

    /// <summary>
    /// Broadcasts an image change based on the control's interaction state.
    /// </summary>
    /// <param name="state">Current interaction state</param>
    void OnUpdateInteraction(AgeControl.AgeControlInteractionState state)
    {
        // The normal image is the fallback when the control is neither hovered nor on.
        Texture2D newImage = NormalImage;
        
        // Hover-and-on is tested first so it wins over either state alone. An empty slot for the
        // chosen state is still sent, as null.
        if (state.Hover && state.On)
            newImage = HoverOnImage;
        else if (state.Hover)
            newImage = HoverImage;
        else if (state.On)
            newImage = OnImage;
        
        // DontRequireReceiver lets this run on objects where no component handles OnApplyImage.
        SendMessage("OnApplyImage", newImage, SendMessageOptions.DontRequireReceiver);
    }
}
