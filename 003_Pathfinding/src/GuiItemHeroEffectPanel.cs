/*
 * A panel row that shows one simulation property as a localized title and a value. Bind stores the
 * property, and RefreshContent, which needs it, writes both labels.
 */
using Cyrotor;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;

using UnityEngine;

public class GuiItemHeroEffectPanel : GuiPanel
{
    public AgePrimitiveLabel EffectName;
    public AgePrimitiveLabel EffectValue;

    public SimulationProperty CurrentProperty { get; private set; }

    public void Bind(SimulationProperty property)
    {
        this.CurrentProperty = property;
    }

    public override void RefreshContent()
    {
        base.RefreshContent();

        float value = CurrentProperty.Value;

        // SellingCost is rounded up, so 12.2 shows as 13; every other property shows its raw
        // float.
        if (CurrentProperty.Name == SimulationProperties.SellingCost)
        {
            value = Mathf.CeilToInt(value);
        }

        // The title key is built as "%" + property name + "StatTitle".
        this.EffectName.Text = AgeLocalizer.Instance.LocalizeString("%" + CurrentProperty.Name + "StatTitle");
        this.EffectValue.Text = value.ToString();
    }
}
