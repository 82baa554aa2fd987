namespace Cyrotor.Unity.View
{
    using System;

    using Cyrotor.Unity.Framework;

    using UnityEngine;

    /// <summary>
    /// The scene camera and the controller bound to it.
    /// </summary>
    public interface ICameraService : IService
    {
        event EventHandler<EventArgs> CameraAspectRatioChanged;

        event EventHandler<CameraControllerBoundEventArgs> CameraControllerBound;

        event EventHandler<CameraControllerUnboundEventArgs> CameraControllerUnbound;

        Camera Camera { get; }

        ICameraController CameraController { get; set; }
    }
}
