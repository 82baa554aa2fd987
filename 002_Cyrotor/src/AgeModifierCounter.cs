/*
 * Counts a sibling label's text from StartValue to EndValue, rounding the interpolated value to a
 * whole number on each update.
 */
using UnityEngine;

public class AgeModifierCounter : AgeModifier
{
    private AgePrimitiveLabel controlLabel;

    public int StartValue = 1;
    public int EndValue = 10;

    protected override void SpecificUpdate()
    {
        string totalValue = "";
        // Example: StartValue 1, EndValue 10, LINEAR at half of Duration gives 5.5, which
        // RoundToInt turns into 6.
        totalValue += Mathf.RoundToInt(EvaluateValue(StartValue, EndValue));
        if (controlLabel != null)
            controlLabel.Text = totalValue; 
    }

    protected override void Awake()
    {
        base.Awake();
        controlLabel = GetComponent<AgePrimitiveLabel>();
    }
}
