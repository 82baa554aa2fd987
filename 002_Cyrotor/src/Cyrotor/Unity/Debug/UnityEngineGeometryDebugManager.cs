/*
 * Builds the debug shapes as real scene objects instead of one-frame lines, so each shape stays
 * visible from one Draw to the next. Every Draw method ends in AddShape, which gives all vertices
 * one colour, sets the mesh topology and records the new object in the shapes list that Draw
 * empties. Wire cubes and wire spheres reuse the point pairs computed by
 * UnityEngineGizmoDebugManager, drawn here as mesh lines.
 */
namespace Cyrotor.Unity.Debug
{
    using System.Collections.Generic;

    using UnityEngine;

    /// <summary>
    /// Builds the debug shapes as meshes under a parent transform: lines with the wire material,
    /// spheres and icons with the filled one, coloured by their vertices. Each Draw clears the
    /// shapes built since the last one and has every debug displayer of the scene draw again.
    /// </summary>
    public class UnityEngineGeometryDebugManager : I3DDebugService
    {
        /// <summary>
        /// Latitude steps from pole to pole; with 12 segments a sphere has 9 rows of 13 vertices
        /// (117) and 8 × 12 × 2 = 192 triangles.
        /// </summary>
        private const int SphereRings = 8;

        private const int SphereSegments = 12;

        private readonly Transform parent;

        /// <summary>
        /// Only the objects built here are tracked, so Draw destroys these and leaves any other
        /// child of the parent untouched.
        /// </summary>
        private readonly List<GameObject> shapes = new List<GameObject>();

        private Material wireMaterial;

        private Material filledMaterial;

        public UnityEngineGeometryDebugManager(Material wireMaterial, Material filledMaterial, Transform parent)
        {
            this.wireMaterial = wireMaterial;
            this.filledMaterial = filledMaterial;
            this.parent = parent;
        }

        /// <summary>
        /// With test set, a line, a wire cube, a wire sphere, a sphere and an icon are drawn around
        /// the origin as well.
        /// </summary>
        public void Draw(bool test)
        {
            foreach (GameObject shape in this.shapes)
            {
                // Destroy takes effect at the end of the frame, so the old shapes and the newly
                // drawn ones coexist until then.
                Object.Destroy(shape);
            }

            this.shapes.Clear();
            // The shapes drawn by the displayers come after the clear, so they survive until the
            // next Draw.
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                IDebugDisplayer displayer = behaviour as IDebugDisplayer;
                if (displayer != null)
                {
                    displayer.DrawDebug();
                }
            }

            if (test)
            {
                this.DrawLine(Vector3.zero, Vector3.up, Color.red);
                this.DrawWireCube(Vector3.right * 2f, Vector3.one, Color.green);
                this.DrawWireSphere(Vector3.right * 4f, 0.5f, Color.blue);
                this.DrawSphere(Vector3.right * 6f, 0.5f, Color.yellow);
                this.DrawIcon(Vector3.right * 8f, "Test");
            }
        }

        /// <summary>
        /// AddShape reads the field when a shape is built, so a new material affects later shapes
        /// only; existing ones keep the one they were given.
        /// </summary>
        public void SetWireMaterialIFN(Material material)
        {
            if (this.wireMaterial != material)
            {
                this.wireMaterial = material;
            }
        }

        public void SetFilledMaterialIFN(Material material)
        {
            if (this.filledMaterial != material)
            {
                this.filledMaterial = material;
            }
        }

        /// <summary>
        /// A quad facing up, textured with the resource of that name. Without scaling it keeps its
        /// size whatever the parent's scale.
        /// </summary>
        public void DrawIcon(Vector3 center, string name, bool allowScaling = true)
        {
            Vector3[] vertices = new Vector3[]
            {
                new Vector3(-0.5f, 0f, -0.5f), new Vector3(-0.5f, 0f, 0.5f), new Vector3(0.5f, 0f, 0.5f), new Vector3(0.5f, 0f, -0.5f),
            };
            GameObject shape = this.AddShape("Icon " + name, vertices, new int[] { 0, 1, 2, 0, 2, 3 }, MeshTopology.Triangles, Color.white, this.filledMaterial);
            shape.transform.position = center;
            // Each UV follows its vertex's x and z, so the texture's u runs along x and v along z
            // across the quad.
            shape.GetComponent<MeshFilter>().mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
            Texture2D texture = UnityEngine.Resources.Load(name) as Texture2D;
            if (texture != null && this.filledMaterial != null)
            {
                // A copy per icon carries the texture, so the shared filled material is not
                // changed; without a texture the quad keeps the filled material.
                shape.renderer.material = new Material(this.filledMaterial) { mainTexture = texture };
            }

            if (!allowScaling)
            {
                shape.transform.localScale = Vector3.one.DivideBy(this.parent.lossyScale);
            }
        }

        public void DrawSphere(Vector3 center, float radius, Color color)
        {
            // Rings from pole to pole, each of SphereSegments + 1 points, joined by two triangles
            // per quad.
            List<Vector3> vertices = new List<Vector3>();
            List<int> indices = new List<int>();
            for (int ring = 0; ring <= SphereRings; ring++)
            {
                // Polar angle 0 is the top pole (y = +radius); ring 4 gives π/2, the equator, and
                // ring 8 gives π, the bottom pole.
                float polar = ring * Mathf.PI / SphereRings;
                for (int segment = 0; segment <= SphereSegments; segment++)
                {
                    float azimuth = segment * 2f * Mathf.PI / SphereSegments;
                    vertices.Add(center + new Vector3(Mathf.Sin(polar) * Mathf.Cos(azimuth), Mathf.Cos(polar), Mathf.Sin(polar) * Mathf.Sin(azimuth)) * radius);
                    if (ring < SphereRings && segment < SphereSegments)
                    {
                        // Vertices are stored row by row, 13 per ring; for ring 1 and segment 2
                        // the index is 15 and below is 28, giving triangles (15, 28, 16) and (16,
                        // 28, 29).
                        int index = ring * (SphereSegments + 1) + segment;
                        int below = index + SphereSegments + 1;
                        indices.AddRange(new int[] { index, below, index + 1, index + 1, below, below + 1 });
                    }
                }
            }

            this.AddShape("Sphere", vertices.ToArray(), indices.ToArray(), MeshTopology.Triangles, color, this.filledMaterial);
        }

        public void DrawWireCube(Vector3 center, Vector3 size, Color color)
        {
            this.AddLines("WireCube", UnityEngineGizmoDebugManager.WireCubeLines(center, size), color);
        }

        public void DrawWireSphere(Vector3 center, float radius, Color color)
        {
            this.AddLines("WireSphere", UnityEngineGizmoDebugManager.WireSphereLines(center, radius), color);
        }

        public void DrawLine(Vector3 from, Vector3 to, Color color)
        {
            this.AddLines("Line", new List<Vector3> { from, to }, color);
        }

        private void AddLines(string name, List<Vector3> lines, Color color)
        {
            // With the Lines topology each consecutive pair of indices is one segment, so an
            // identity list turns the point pairs into segments; a cube's 24 points give 12 edges.
            int[] indices = new int[lines.Count];
            for (int index = 0; index < indices.Length; index++)
            {
                indices[index] = index;
            }

            this.AddShape(name, lines.ToArray(), indices, MeshTopology.Lines, color, this.wireMaterial);
        }

        private GameObject AddShape(string name, Vector3[] vertices, int[] indices, MeshTopology topology, Color color, Material material)
        {
            Mesh mesh = new Mesh();
            mesh.vertices = vertices;
            Color[] colors = new Color[vertices.Length];
            for (int index = 0; index < colors.Length; index++)
            {
                colors[index] = color;
            }

            mesh.colors = colors;
            // The indices refer to the vertices set above, so the vertices must be assigned first;
            // bounds are recomputed from the new vertices.
            mesh.SetIndices(indices, topology, 0);
            mesh.RecalculateBounds();

            GameObject shape = new GameObject("Debug " + name);
            // Setting the parent keeps the new object's world position at the origin, so the
            // vertex coordinates act as world positions when the shape is built.
            shape.transform.parent = this.parent;
            shape.AddComponent<MeshFilter>().mesh = mesh;
            // All shapes share the one material instance instead of getting a per-renderer copy.
            shape.AddComponent<MeshRenderer>().sharedMaterial = material;
            // Recorded so that the next Draw destroys this shape.
            this.shapes.Add(shape);
            return shape;
        }
    }
}
