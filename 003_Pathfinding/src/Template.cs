/*
 * Template whose content is the child named Content under the template's parent.
 */
using UnityEngine;

public class Template : TemplateCommon
{
    // Methods

    public GameObject GetContent()
    {
        return transform.parent.FindChild("Content").gameObject;
    }
}
