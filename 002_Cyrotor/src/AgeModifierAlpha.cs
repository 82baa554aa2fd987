/*
 * Fades the sibling AgeTransform's Alpha from StartAlpha to EndAlpha on the base modifier clock.
 */
using UnityEngine;

public class AgeModifierAlpha : AgeModifier
{
    public float StartAlpha = 0.0f;
    public float EndAlpha = 1.0f;

    /// <summary>
    /// Starts from the current Alpha, so a new target set mid-fade continues from the visible
    /// value; it does nothing without an AgeTransform.
    /// </summary>
    public void AnimateToAlpha(float destination)
    {
        if (this.AgeTransform != null)
        {
            this.StartAlpha = this.AgeTransform.Alpha;
            this.EndAlpha = destination;
            StartAnimation();
        }
    }

    protected override void SpecificUpdate()
    {
        if (this.AgeTransform != null)
            this.AgeTransform.Alpha = EvaluateValue(StartAlpha, EndAlpha);
    }
}
