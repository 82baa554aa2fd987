/*
 * Holds the text label and hot-spot marker transforms that TemplateCommon.UpdateDisplay fills in.
 */
using UnityEngine;

public class TemplateCommonShape : MonoBehaviour
{
    [SerializeField]
    protected TextMesh txtMesh;
    public TextMesh TxtMesh
    {
        get { return txtMesh; }
    }

    [SerializeField]
    protected Transform[] hotSpotTfms;
    public Transform[] HotSpotTfms
    {
        get { return hotSpotTfms; }
    }
}
