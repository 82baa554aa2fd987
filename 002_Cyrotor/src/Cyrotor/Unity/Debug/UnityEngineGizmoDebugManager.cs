namespace Cyrotor.Unity.Debug
{
    using System.Collections.Generic;

    using UnityEngine;

    /// <summary>
    /// Draws the debug shapes as the engine's debug lines, shown for one frame. The engine's lines
    /// cannot be filled, so a sphere is drawn as its wire and an icon as a small cross.
    /// </summary>
    public class UnityEngineGizmoDebugManager : I3DDebugService
    {
        private const int CircleSegments = 16;

        private const float IconSize = 0.5f;

        public void DrawIcon(Vector3 center, string name, bool allowScaling = true)
        {
            this.DrawLines(UnityEngineGizmoDebugManager.WireCrossLines(center, IconSize), Color.white);
        }

        public void DrawSphere(Vector3 center, float radius, Color color)
        {
            this.DrawWireSphere(center, radius, color);
        }

        public void DrawWireCube(Vector3 center, Vector3 size, Color color)
        {
            this.DrawLines(UnityEngineGizmoDebugManager.WireCubeLines(center, size), color);
        }

        public void DrawWireSphere(Vector3 center, float radius, Color color)
        {
            this.DrawLines(UnityEngineGizmoDebugManager.WireSphereLines(center, radius), color);
        }

        public void DrawLine(Vector3 from, Vector3 to, Color color)
        {
            UnityEngine.Debug.DrawLine(from, to, color);
        }

        /// <summary>
        /// The three axes of a cross of the given size, as pairs of points.
        /// </summary>
        internal static List<Vector3> WireCrossLines(Vector3 center, float size)
        {
            float half = size / 2f;
            return new List<Vector3>
            {
                center - Vector3.right * half, center + Vector3.right * half,
                center - Vector3.up * half, center + Vector3.up * half,
                center - Vector3.forward * half, center + Vector3.forward * half,
            };
        }

        /// <summary>
        /// The twelve edges of the box, as pairs of points.
        /// </summary>
        internal static List<Vector3> WireCubeLines(Vector3 center, Vector3 size)
        {
            Vector3 half = size / 2f;
            Vector3[] corners = new Vector3[8];
            for (int index = 0; index < 8; index++)
            {
                corners[index] = center + new Vector3((index & 1) == 0 ? -half.x : half.x, (index & 2) == 0 ? -half.y : half.y, (index & 4) == 0 ? -half.z : half.z);
            }

            // Two corners share an edge when their indices differ by one bit.
            List<Vector3> lines = new List<Vector3>();
            for (int index = 0; index < 8; index++)
            {
                for (int bit = 1; bit < 8; bit <<= 1)
                {
                    if ((index & bit) == 0)
                    {
                        lines.Add(corners[index]);
                        lines.Add(corners[index | bit]);
                    }
                }
            }

            return lines;
        }

        /// <summary>
        /// The three great circles of the sphere in the axis planes, as pairs of points.
        /// </summary>
        internal static List<Vector3> WireSphereLines(Vector3 center, float radius)
        {
            List<Vector3> lines = new List<Vector3>();
            for (int index = 0; index < CircleSegments; index++)
            {
                float angle = index * 2f * Mathf.PI / CircleSegments;
                float nextAngle = (index + 1) * 2f * Mathf.PI / CircleSegments;
                Vector2 point = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
                Vector2 next = new Vector2(Mathf.Cos(nextAngle), Mathf.Sin(nextAngle)) * radius;
                lines.Add(center + new Vector3(point.x, point.y, 0f));
                lines.Add(center + new Vector3(next.x, next.y, 0f));
                lines.Add(center + new Vector3(point.x, 0f, point.y));
                lines.Add(center + new Vector3(next.x, 0f, next.y));
                lines.Add(center + new Vector3(0f, point.x, point.y));
                lines.Add(center + new Vector3(0f, next.x, next.y));
            }

            return lines;
        }

        private void DrawLines(List<Vector3> lines, Color color)
        {
            for (int index = 0; index < lines.Count; index += 2)
            {
                this.DrawLine(lines[index], lines[index + 1], color);
            }
        }
    }
}
