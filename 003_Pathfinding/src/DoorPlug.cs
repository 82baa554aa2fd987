/*
 * Exposes a door tag, set in the inspector, as a read-only property.
 */
using UnityEngine;

public class DoorPlug : MonoBehaviour {

    [SerializeField]
    private string doorTag;

    public string DoorTag
    {
        get
        {
            return this.doorTag;
        }
    }
}
