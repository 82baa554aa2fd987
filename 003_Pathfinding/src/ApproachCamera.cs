/*
 * On start, moves the object a set distance toward the game camera, but only within its y-z plane.
 */
using UnityEngine;
using Cyrotor.Unity.Framework;

public class ApproachCamera : MonoBehaviour
{
    [SerializeField]
    protected float             distance;

    protected void Start()
    {
        Vector3 pos = Cyrotor.Unity.Framework.Services.GetService<IGameCameraService>().GetCamPosition() - transform.position;
        // The x part is dropped before normalising; if the camera differs only in x, the vector is
        // zero and nothing moves.
        transform.position += distance * (new Vector3(0, pos.y, pos.z).normalized);
    }
}
