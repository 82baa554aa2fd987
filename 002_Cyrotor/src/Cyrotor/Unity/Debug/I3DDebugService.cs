/*
 * Draws debug spheres, wire shapes, lines and named icons at world positions.
 */
using Cyrotor.Unity.Framework;
using UnityEngine;

namespace Cyrotor.Unity.Debug
{
    public interface I3DDebugService : IService
    {
        /// <summary>
        /// allowScaling defaults to true.
        /// </summary>
        void DrawIcon(Vector3 center, string name, bool allowScaling = true);

        void DrawSphere(Vector3 center, float radius, Color color);

        void DrawWireCube(Vector3 center, Vector3 size, Color color);

        void DrawWireSphere(Vector3 center, float radius, Color color);

        void DrawLine(Vector3 from, Vector3 to, Color color);
    }
}
