/*
 * Spins the object each frame about an axis through its own position, by rotationSpeed times the
 * application's real-time frame delta.
 */
using UnityEngine;

public class Rotator : MonoBehaviour 
{
    [SerializeField]
    protected float                             rotationSpeed;
    [SerializeField]
    protected Vector3                           axis = Vector3.up;
    
	// Update is called once per frame
	void Update () 
    {
	    transform.RotateAround(this.transform.position, axis, rotationSpeed * Cyrotor.Endless.Dungeons.Application.GetRealtimeDelta());
	}
}
