/*
 * Owns the scene's active camera and lets one camera controller at a time drive it. Binding a
 * controller saves the camera's clip planes and field of view, then applies the controller's
 * positive overrides; unbinding restores the saved values. Bind and unbind therefore stay paired
 * by going through the CameraController setter. Each Update with a controller bound checks for an
 * aspect ratio change, notifies listeners and then the controller, and lets the controller update
 * the camera. The manager registers itself as ICameraService in BindServices.
 */
using System;
using System.Collections;
using Cyrotor.Unity.Framework;
using UnityEngine;

namespace Cyrotor.Unity.View
{
    public class CameraManager : Manager, IService, ICameraService
    {
        /// <summary>
        /// Public so that Unity can assign it in the scene; Awake asserts that it is set and makes
        /// it the Camera.
        /// </summary>
        public Camera DefaultCamera;

        private ICameraController cameraController;

        /// <summary>
        /// The last Camera.aspect seen; it starts at 0 and is not reset when the controller
        /// changes.
        /// </summary>
        private float aspectRatio;

        /// <summary>
        /// farPlane, fieldOfView and nearPlane hold the camera's own values, saved at bind time and
        /// restored at unbind.
        /// </summary>
        private float farPlane;

        private float fieldOfView;

        private float nearPlane;
        
        public CameraManager()
        {
        }
        
        public event EventHandler<EventArgs> CameraAspectRatioChanged;

        public event EventHandler<CameraControllerBoundEventArgs> CameraControllerBound;

        public event EventHandler<CameraControllerUnboundEventArgs> CameraControllerUnbound;

        public Camera Camera { get; private set; }

        public ICameraController CameraController
        {
            get
            {
                return this.cameraController;
            }
            // Assigning the current controller again does nothing. Otherwise the old controller is
            // unbound before the new one is bound, and assigning null only unbinds.
            set
            {
                if (this.cameraController != value)
                {
                    if (this.cameraController != null)
                    {
                        this.OnUnbindCameraController();
                    }

                    this.cameraController = value;
                    if (this.cameraController != null)
                    {
                        this.OnBindCameraController();
                    }
                }
            }
        }

        public override IEnumerator BindServices()
        {
            yield return base.BindServices();
            Services.AddService<ICameraService>(this);
        }

        protected override void Awake()
        {
            base.Awake();

            Diagnostics.Assert(this.DefaultCamera != null, "The default camera is not set.");
            this.Camera = this.DefaultCamera;
        }

        protected virtual void OnBindCameraController()
        {
            if (this.cameraController != null)
            {
                this.nearPlane = this.Camera.nearClipPlane;
                this.farPlane = this.Camera.farClipPlane;
                this.fieldOfView = this.Camera.fieldOfView;
                // A controller value of zero or below means the camera keeps its own setting.
                if (this.cameraController.NearClipPlane > 0)
                {
                    this.Camera.nearClipPlane = this.cameraController.NearClipPlane;
                }

                if (this.cameraController.FarClipPlane > 0)
                {
                    this.Camera.farClipPlane = this.cameraController.FarClipPlane;
                }

                if (this.cameraController.FieldOfView > 0)
                {
                    this.Camera.fieldOfView = this.cameraController.FieldOfView;
                }

                // The controller receives the camera before the Bound event fires.
                this.cameraController.OnBindCamera(this.Camera);
                if (this.CameraControllerBound != null)
                {
                    this.CameraControllerBound(this, new CameraControllerBoundEventArgs(this.cameraController));
                }
            }
        }

        protected virtual void OnCameraAspectRatioChanged()
        {
            if (this.cameraController != null)
            {
                if (this.CameraAspectRatioChanged != null)
                {
                    this.CameraAspectRatioChanged(this, EventArgs.Empty);
                }

                this.cameraController.OnAspectRatioChange(this.aspectRatio);
            }
        }

        protected virtual void OnUnbindCameraController()
        {
            if (this.cameraController != null)
            {
                // Uses the same positive tests as binding, so only overridden values are restored;
                // this depends on the controller's values staying unchanged while it is bound.
                if (this.cameraController.NearClipPlane > 0)
                {
                    this.Camera.nearClipPlane = this.nearPlane;
                }

                if (this.cameraController.FarClipPlane > 0)
                {
                    this.Camera.farClipPlane = this.farPlane;
                }

                if (this.cameraController.FieldOfView > 0)
                {
                    this.Camera.fieldOfView = this.fieldOfView;
                }

                // Listeners learn of the unbind while the controller still holds the camera,
                // before OnUnbindCamera is called.
                if (this.CameraControllerUnbound != null)
                {
                    this.CameraControllerUnbound(this, new CameraControllerUnboundEventArgs(this.cameraController));
                }

                this.cameraController.OnUnbindCamera();
            }
        }

        protected virtual void Update()
        {
            if (this.CameraController != null)
            {
                // Because aspectRatio starts at 0, the first Update with a controller reports a
                // change, for example from 0 to about 1.78 for a 16:9 view.
                if (this.Camera.aspect != this.aspectRatio)
                {
                    this.aspectRatio = this.Camera.aspect;
                    this.OnCameraAspectRatioChanged();
                }

                // Called every frame while a controller is bound, after any aspect ratio
                // notification.
                this.CameraController.OnUpdateCamera();
            }
        }
    }
}
