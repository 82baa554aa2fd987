/*
 * Gives templates and slots a type name, tags and a display shape. UpdateDisplay renames the
 * object, finds or instantiates the shape child, writes the type on its label, scales it to the
 * type's Size and places its hot-spot markers from TemplateManager data.
 */
using System;
using UnityEngine;

public class TemplateCommon : MonoBehaviour
{
    [SerializeField]
    protected string type;
    public string Type {
        get { return type; }
        set { type = value; }
    }

    [SerializeField]
    protected TemplateTag[] tags;
    public TemplateTag[] Tags
    {
        get { return tags; }
        set { tags = value; }
    }

    [SerializeField]
    protected GameObject shapePfb;

    protected TemplateCommonShape shape;

    // Methods

    public virtual void UpdateDisplay()
    {
        // The runtime class name plus the type, for example "TemplateSlot_Hall"; StartsWith keeps
        // any suffix already appended to the name.
        var name = GetType() + "_" + type;
        if (!base.name.StartsWith(name))
        {
            base.name = name;
        }

        // Instantiate shape prefab for this
        if (shape == null)
        {
            // A shape child already present is reused, so repeated calls do not stack shapes.
            shape = GetComponentInChildren<TemplateCommonShape>();
        }
        if (shape == null)
        {
            GameObject newShape = (GameObject)Instantiate(shapePfb, transform.position, transform.rotation);
            newShape.name = base.name + "_shape";

            shape = newShape.GetComponent<TemplateCommonShape>();

            // Instantiated at this object's pose, then parented; assigning transform.parent keeps
            // the world pose.
            newShape.transform.parent = transform;
        }

        // Update text
        shape.TxtMesh.text = type;

        // Update data
        TemplateTypeData typeData = TemplateManager.GetTemplateManager().GetTemplateTypeData(type);

        // Update shape scale
        if (shape.transform.localScale != typeData.Size)
        {
            shape.transform.localScale = typeData.Size;
        }

        // Update shape hot spots
        for (int i = 0; i < shape.HotSpotTfms.Length; i++)
        {
            // Markers beyond the data's hot-spot count are hidden: with 4 markers and 2 hot spots,
            // markers 0 and 1 show and 2 and 3 hide.
            if (typeData.HotSpots.Length >= i + 1)
            {
                shape.HotSpotTfms[i].gameObject.SetActive(true);
                // Dividing by the shape scale cancels it, so RelPosition stays in unscaled units
                // and markers keep unit size: Size (2,1,4) with RelPosition (1,0,2) gives local
                // (0.5,0,0.5).
                shape.HotSpotTfms[i].localPosition = new Vector3(
                    typeData.HotSpots[i].RelPosition.x / shape.transform.localScale.x,
                    typeData.HotSpots[i].RelPosition.y / shape.transform.localScale.y,
                    typeData.HotSpots[i].RelPosition.z / shape.transform.localScale.z
                    );
                shape.HotSpotTfms[i].localScale = new Vector3(
                    1f / shape.transform.localScale.x,
                    1f / shape.transform.localScale.y,
                    1f / shape.transform.localScale.z
                    );
            }
            else
            {
                shape.HotSpotTfms[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets only the type name; the display changes after UpdateDisplay.
    /// </summary>
    public virtual void ChangeType(String type)
    {
        Type = type;
    }
}
