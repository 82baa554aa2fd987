/*
 * Points the object's forward axis along a set direction at Start, and again every frame when
 * everyFrame is on.
 */
using UnityEngine;

public class ForceForwardDir : MonoBehaviour
{
    [SerializeField]
	private Vector3		dir;
    [SerializeField]
    private bool        everyFrame;

    private void Start()
    {
        this.Apply();
    }

    private void Update()
    {
        if ( this.everyFrame )
            this.Apply();
    }

    private void Apply()
    {
        this.transform.forward = this.dir;
    }
}
