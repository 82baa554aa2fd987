/*
 * Maps a control's hover and on flags to one of four colors, received through
 * "OnUpdateInteraction" broadcasts. At play time it fades from the current tint to the chosen
 * color; in the editor it applies the color at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AgeModifierColorSwitch : AgeModifierColor
{
    public const float SwitchDuration = 0.1f;
    public Color NormalColor = Color.white;
    public Color HoverColor = Color.white;
    public Color OnColor = Color.white;
    public Color HoverOnColor = Color.white;

    /// <summary>
    /// base.Init marks the modifier initialized and runs one update before these fields are set.
    /// The standard duration then replaces Duration and repeating is turned off. Start and end both
    /// begin as NormalColor.
    /// </summary>
    public override void Init()
    {
        if (!initialized)
        {
            base.Init();
            Duration = AgeUtils.ColorSwitchStandardDuration;
            Repeating = false;
            this.StartColor = NormalColor;
            this.EndColor = NormalColor;
        }
    }

    void OnUpdateInteraction(AgeControl.AgeControlInteractionState state)
    {
        Color endColor = Color.white;
        // Hover and on gives HoverOnColor, hover alone gives HoverColor, on alone gives OnColor,
        // and neither gives NormalColor.
        if (state.Hover && state.On) endColor = HoverOnColor;
        else if (state.Hover && !state.On) endColor = HoverColor;
        else if (!state.Hover && state.On) endColor = OnColor;
        else endColor = NormalColor;
        if (Application.isPlaying)
        {
            AnimateToColor(endColor);
        }
        else
        {
            SendMessage("OnApplyColor", endColor, SendMessageOptions.DontRequireReceiver);
        }
    }
}
