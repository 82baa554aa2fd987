/*
 * Event data naming the controller being unbound; CameraManager raises it before the controller's
 * OnUnbindCamera call.
 */
using System;

namespace Cyrotor.Unity.View
{
    public class CameraControllerUnboundEventArgs : EventArgs
    {
        public CameraControllerUnboundEventArgs(ICameraController cameraController)
        {
            this.CameraController = cameraController;
        }
        
        public ICameraController CameraController { get; private set; }
    }
}
