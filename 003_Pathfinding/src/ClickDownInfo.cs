/*
 * Immutable record of one click-down hit: the collider, the world-space point, and the index and
 * hit count given by the caller.
 */
using UnityEngine;

public class ClickDownInfo
{	
    public Collider HitCollider { get; private set; }
    public Vector3 WorldPosition { get; private set; }
    public int Index { get; private set; }
    public int HitCount { get; private set; }

    public ClickDownInfo(Collider hitCollider, Vector3 worldPosition, int index, int hitCount)
    {
        this.HitCollider = hitCollider;
        this.WorldPosition = worldPosition;
        this.Index = index;
        this.HitCount = hitCount;
    }
}
