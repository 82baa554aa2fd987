/*
 * Each frame, places this object along its parent's local forward axis at a set fraction of the
 * distance from the parent down to the ground plane.
 */
using UnityEngine;
using Cyrotor;
using Cyrotor.Unity.Framework;
using System.Collections;

public class AudioReceiverLocator : Cyrotor.Unity.Framework.Behaviour
{
    public float GroundDistancePercent;
    private Transform parentTransform;

    protected override IEnumerator Start()
    {
        Diagnostics.Assert(base.transform != null);
        // LateUpdate asserts this cached parent, so the object must sit under a parent before
        // Start runs.
        this.parentTransform = base.transform.parent;
        yield break;
    }

    protected virtual void LateUpdate()
    {
        Diagnostics.Assert((base.transform != null) && (this.parentTransform != null));
        // Since cos(90 - pitch) equals sin(pitch), this is height divided by sin(pitch): the
        // length of the view ray down to y = 0. For example, height 10 and pitch 30 give 10 / 0.5
        // = 20, and GroundDistancePercent 0.5 then sets local z to 10. A pitch near 0 makes the
        // divisor near zero and the result very large.
        float groundDistance = this.parentTransform.position.y / Mathf.Cos((90f - this.parentTransform.eulerAngles.x) * Mathf.Deg2Rad);
        base.transform.localPosition = new Vector3(base.transform.localPosition.x, base.transform.localPosition.y, groundDistance * this.GroundDistancePercent);
    }
}
