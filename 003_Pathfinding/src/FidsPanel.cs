/*
 * Panel with a row of total labels and a per-turn group. The group is hidden each time the panel
 * opens, fades in while the mouse is over the panel and plays back when the mouse leaves.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Cyrotor;

public class FidsPanel : GuiPanel
{
    public AgePrimitiveLabel[] FidsTotal;

    public AgeTransform PerTurnGroup;

    public override void RefreshContent()
    {
        base.RefreshContent();
        for (int i = 0; i < this.FidsTotal.Length; ++i)
        {
            this.FidsTotal[i].Text = UnityEngine.Random.Range(0, 30).ToString();
        }
    }

    /// <summary>
    /// Runs after the base OnShow, so the group is reset to alpha 0 every time the panel opens.
    /// </summary>
    protected override IEnumerator OnShow(params object[] parameters)
    {
        yield return base.OnShow(parameters);
        this.PerTurnGroup.ResetAllModifiers(true, false);
        this.PerTurnGroup.Alpha = 0f;
    }

    private void OnMouseEnterCB(GameObject obj)
    {
        this.PerTurnGroup.StartAllModifiers(true, false);
    }

    /// <summary>
    /// The false flag runs the modifiers the opposite way from mouse enter.
    /// </summary>
    private void OnMouseLeaveCB(GameObject obj)
    {
        this.PerTurnGroup.StartAllModifiers(false, false);
    }

}
