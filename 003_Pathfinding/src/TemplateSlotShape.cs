/*
 * Slot shape that adds a serialized renderer, exposed read-only as SizeRnd.
 */
using UnityEngine;
using UnityEngineInternal;

public class TemplateSlotShape : TemplateCommonShape
{
    [SerializeField]
    private Renderer sizeRnd;
    public Renderer SizeRnd
    {
        get { return sizeRnd; }
    }
}
