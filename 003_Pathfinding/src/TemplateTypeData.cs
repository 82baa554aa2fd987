/*
 * Serializable per-type settings that templates and slots look up by Name; PositionSnapUnit
 * defaults to 1.
 */
using System;
using UnityEngine;

[Serializable]
public class TemplateTypeData
{
    public String Name;
    /// <summary>
    /// Applied as the shape's local scale and used to cancel that scale on hot-spot markers.
    /// </summary>
    public Vector3 Size;
    public TemplateHotSpot[] HotSpots;
    public GameObject SpecificPfb;
    public Material SizeMaterial;
    public TemplateTag[] TemplateDefaultTags;
    public TemplateTag[] SlotDefaultMandatoryTags;
    public float PositionSnapUnit = 1f;
}
