namespace Cyrotor.Unity.View
{
    using UnityEngine;

    /// <summary>
    /// Drives the camera of the camera service while bound to it. A clip plane or field of view of
    /// zero or less leaves the camera's own value.
    /// </summary>
    public interface ICameraController
    {
        float FarClipPlane { get; }

        float FieldOfView { get; }

        float NearClipPlane { get; }

        void OnAspectRatioChange(float aspectRatio);

        void OnBindCamera(Camera camera);

        void OnUnbindCamera();

        void OnUpdateCamera();
    }
}
