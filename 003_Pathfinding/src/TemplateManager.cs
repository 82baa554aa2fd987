/*
 * Holds the template type list and answers name lookups for templates and slots. It also offers
 * two editor context-menu commands, one to sort the list and one to append default tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cyrotor;

public class TemplateManager : SingletonMonoBehaviour
{
    // Attributes

    [SerializeField]
    private TemplateTypeData[] templateTypes;
    public TemplateTypeData[] TemplateTypes
    {
        get { return templateTypes; }
    }


    // Methods

    public static TemplateManager GetTemplateManager()
    {
        // Searches the scene on every call; the result is null if there is no manager.
        return (TemplateManager)FindObjectOfType(typeof(TemplateManager));
    }

    public System.String[] GetTemplateTypes()
    {
        System.String[] result = new System.String[this.templateTypes.Length];

        for (int i = 0; i < this.templateTypes.Length; i++)
        {
            result[i] = this.templateTypes[i].Name;
        }

        return result;
    }

    public TemplateTypeData GetTemplateTypeData(System.String type)
    {
        // Linear search in which the first match wins among duplicate names; an absent name logs
        // an error and returns null.
        foreach (TemplateTypeData data in this.templateTypes)
        {
            if (data.Name == type)
            {
                return data;
            }
        }

        Diagnostics.LogError("Unable to find template data for \"" + type + "\" type");
        return null;
    }

    [ContextMenu("SortTemplateTypes")]
    private void SortTemplateTypes()
    {
        // Reorders by name; lookups change only in which duplicate is found first.
        this.templateTypes = templateTypes.OrderBy(t => t.Name).ToArray();
    }

    [ContextMenu("AddDefaultTags")]
    private void AddDefaultTags()
    {
        List<TemplateTag> tags;
        // Appends on every run, so running it twice adds each tag twice. Types with a SpecificPfb
        // get a Room "Default" tag, names containing "RoomPack" get a RoomPack one, and a type
        // matching both gets both.
        foreach (TemplateTypeData data in this.templateTypes)
        {
            if (data.SpecificPfb != null)
            {
                tags = new List<TemplateTag>(data.TemplateDefaultTags);
                tags.Add(new TemplateTag(TemplateTagCategory.Room, "Default"));
                data.TemplateDefaultTags = tags.ToArray();

                tags = new List<TemplateTag>(data.SlotDefaultMandatoryTags);
                tags.Add(new TemplateTag(TemplateTagCategory.Room, "Default"));
                data.SlotDefaultMandatoryTags = tags.ToArray();

            }
            if (data.Name.Contains("RoomPack"))
            {
                tags = new List<TemplateTag>(data.TemplateDefaultTags);
                tags.Add(new TemplateTag(TemplateTagCategory.RoomPack, "Default"));
                data.TemplateDefaultTags = tags.ToArray();

                tags = new List<TemplateTag>(data.SlotDefaultMandatoryTags);
                tags.Add(new TemplateTag(TemplateTagCategory.RoomPack, "Default"));
                data.SlotDefaultMandatoryTags = tags.ToArray();
            }
        }
    }
}
