/*
 * Holds a Mover reference set in the inspector and exposes it read-only.
 */
using UnityEngine;

public class RoomDetector : MonoBehaviour
{
    [SerializeField]
    protected Mover                     moverCpnt;

    public Mover                        MoverCpnt   { get { return this.moverCpnt; } }
}
