/*
 * Animates a color by interpolating each of the four channels separately on the base clock. The
 * result is sent as "OnApplyColor" to the components on the same GameObject.
 */
using UnityEngine;

public class AgeModifierColor : AgeModifier
{
    public Color StartColor = Color.black;
    public Color EndColor = Color.white;

    /// <summary>
    /// Takes the start color from the sibling primitive's TintColor; it does nothing without an
    /// AgePrimitive.
    /// </summary>
    public void AnimateToColor(Color destination)
    {
        if (this.AgePrimitive != null)
        {
            this.StartColor = this.AgePrimitive.TintColor;
            this.EndColor = destination;
            StartAnimation();
        }
    }

    protected override void SpecificUpdate()
    {
        Color c;
        c.r = EvaluateValue(StartColor.r, EndColor.r);
        c.g = EvaluateValue(StartColor.g, EndColor.g);
        c.b = EvaluateValue(StartColor.b, EndColor.b);
        c.a = EvaluateValue(StartColor.a, EndColor.a);
        // DontRequireReceiver allows a GameObject with no "OnApplyColor" handler without an error.
        SendMessage("OnApplyColor", c, SendMessageOptions.DontRequireReceiver);
    }
}
