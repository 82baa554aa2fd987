/*
 * Component on a rendered object that holds a serialized textureZone rectangle and exposes a
 * read-only HasToBeSaved flag.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SpriteController2 : MonoBehaviour
{
    [SerializeField]
    private Rect textureZone;

    private string meshPath;

    private bool hasToBeSaved;

    public bool HasToBeSaved
    {
        get { return hasToBeSaved; }
    }
}
