/*
 * Slot form of a template, with mandatory, forbidden and recursive tag lists and a probability
 * that defaults to 1.
 */
using System;
using UnityEngine;

public class TemplateSlot : TemplateCommon
{
    [SerializeField]
    private TemplateTag[] mandatoryTags;
    public TemplateTag[] MandatoryTags
    {
        get { return mandatoryTags; }
        set { mandatoryTags = value; }
    }

    [SerializeField]
    private TemplateTag[] forbiddenTags;
    public TemplateTag[] ForbiddenTags
    {
        get { return forbiddenTags; }
        set { forbiddenTags = value; }
    }

    [SerializeField]
    private TemplateTag[] recursiveMandatoryTags;
    public TemplateTag[] RecursiveMandatoryTags
    {
        get { return recursiveMandatoryTags; }
        set { recursiveMandatoryTags = value; }
    }

    [SerializeField]
    private TemplateTag[] recursiveForbiddenTags;
    public TemplateTag[] RecursiveForbiddenTags
    {
        get { return recursiveForbiddenTags; }
        set { recursiveForbiddenTags = value; }
    }

    [SerializeField]
    private float probability = 1f;
    public float Probability
    {
        get { return probability; }
    }

    public override void ChangeType(String type)
    {
        base.ChangeType(type);

        // Replaces any edited mandatory tags with the type's defaults. The array is shared with
        // the type data, so changing its elements affects both.
        MandatoryTags = TemplateManager.GetTemplateManager().GetTemplateTypeData(type).SlotDefaultMandatoryTags;
    }
}
