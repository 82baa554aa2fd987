/*
 * Serialized references to a target prefab and to template and slot prefabs; only the last two are
 * exposed.
 */
using UnityEngine;

public class TemplatePack : MonoBehaviour
{
    [SerializeField]
    private GameObject prefabTarget;

    [SerializeField]
    private GameObject templatePfb;
    public GameObject TemplatePfb
    {
        get { return templatePfb; }
    }

    [SerializeField]
    private GameObject templateSlotPfb;
    public GameObject TemplateSlotPfb
    {
        get { return templateSlotPfb; }
    }
}
