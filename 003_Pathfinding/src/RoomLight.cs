/*
 * Component with no members; its type alone marks the object it sits on.
 */
using UnityEngine;

public class RoomLight : MonoBehaviour
{
}
