/*
 * Event data naming the controller that CameraManager has just bound; it is raised after the
 * controller's OnBindCamera call.
 */
using System;

namespace Cyrotor.Unity.View
{
    public class CameraControllerBoundEventArgs : EventArgs
    {
        public CameraControllerBoundEventArgs(ICameraController cameraController)
        {
            this.CameraController = cameraController;
        }

        public ICameraController CameraController { get; private set; }
    }
}
