/*
 * A category-and-value tag that Unity can serialize, with a rule for matching it against a set of
 * tags.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class TemplateTag {
    public TemplateTagCategory Category;
    public string Value;

    public TemplateTag(TemplateTagCategory categoryPrefix, string tag)
    {
        this.Category = categoryPrefix;
        this.Value = tag;
    }

    public TemplateTag(string tag)
    {
        this.Category = TemplateTagCategory.Default;
        this.Value = tag;
    }

    /// <summary>
    /// An exact category-and-value match wins. Otherwise, a non-Default tag still matches when the
    /// set has no tag in its category. For a tag (C, "x"): [(C,"x")] gives true, [(C,"y")] gives
    /// false and [] gives true. A Default tag with no exact match gives false.
    /// </summary>
    public bool AreTagsMatchingMe(TemplateTag[] tags)
    {
        // search for same user tags
        if (tags.Any(tag=>tag.Category == Category && tag.Value == Value))
        {
            return true;
        }

        if (Category != TemplateTagCategory.Default)
        {
            // check for no user tags
            foreach (var tag in tags)
            {
                if (tag.Category == Category)
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }




}
