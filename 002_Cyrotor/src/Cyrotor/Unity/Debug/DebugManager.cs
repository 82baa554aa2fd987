/*
 * Sets up one 3D debug drawing service when the manager's services are bound, chosen by the
 * serialized debugDisplayMethod, and registers it as I3DDebugService. In UnityEngineGeometry mode,
 * Update passes the drawer the current materials and the TestUnitaire flag and calls Draw every
 * frame. In UnityEngineGizmos mode, Update does nothing.
 */
namespace Cyrotor.Unity.Debug
{
    using Cyrotor.Unity.Framework;
    using System.Collections;
    using UnityEngine;

    [Diagnostics.Tag("Debug")]
    public class DebugManager : Manager, IService
    {
        /// <summary>
        /// Chooses which drawer BindServices creates.
        /// </summary>
        public enum DebugDisplayMethod
        {
            UnityEngineGizmos,
            UnityEngineGeometry
        }

        public Material WireMaterial;
        public Material FilledMaterial;

        public bool TestUnitaire;

        [SerializeField]
        DebugDisplayMethod debugDisplayMethod = DebugDisplayMethod.UnityEngineGizmos;

        public UnityEngineGizmoDebugManager UnityEngineGizmoDebugManager { get; private set; }

        private UnityEngineGeometryDebugManager unityEngineGeometryDebugManager;

        /// <summary>
        /// unityEngineGeometryDebugManager is set only in the UnityEngineGeometry branch of
        /// BindServices, so before binding or in gizmo mode this does nothing.
        /// </summary>
        public virtual void Update()
        {
            if (this.unityEngineGeometryDebugManager!=null)
            {
                this.unityEngineGeometryDebugManager.SetWireMaterialIFN(WireMaterial);
                this.unityEngineGeometryDebugManager.SetFilledMaterialIFN(FilledMaterial);
                this.unityEngineGeometryDebugManager.Draw(TestUnitaire);
            }
        }

        public override IEnumerator BindServices()
        {
            // The base binding finishes before this manager registers its own service.
            yield return base.BindServices();
            UnityEngine.Debug.Log("Cyrotor.Unity.Debug.DebugManager.BindServices");
            // Each branch creates one drawer; the field or property belonging to the other mode
            // stays null.
            switch (this.debugDisplayMethod)
            {
                case DebugDisplayMethod.UnityEngineGeometry:

                    this.unityEngineGeometryDebugManager =new UnityEngineGeometryDebugManager(WireMaterial, FilledMaterial, this.gameObject.transform);
                    Services.AddService<I3DDebugService>((I3DDebugService)this.unityEngineGeometryDebugManager);
                    
                    break;

                case DebugDisplayMethod.UnityEngineGizmos:

                    this.UnityEngineGizmoDebugManager = new UnityEngineGizmoDebugManager();
                    Services.AddService<I3DDebugService>((I3DDebugService)this.UnityEngineGizmoDebugManager);
                    break;
            }

        }

    }
}
