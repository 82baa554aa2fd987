using UnityEngine;

/// <summary>
/// The floor piece laid between two rooms under a door; its collider joins the two rooms' walkable floors.
/// </summary>
public class DoorStep : MonoBehaviour
{
}
