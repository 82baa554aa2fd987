// Stand-in for the Unity engine's Mesh: vertex and index arrays, kept as given.
using System;

namespace UnityEngine
{
	/// <summary>Vertex arrays and one submesh of indices; nothing is uploaded or drawn.</summary>
	public class Mesh : Object
	{
		private Vector3[] vertexArray = new Vector3[0];
		private int[] indexArray = new int[0];

		/// <summary>The filter that made this mesh as its own copy.</summary>
		internal MeshFilter owner;

		public Mesh()
		{
			this.name = string.Empty;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])this.vertexArray.Clone(); }
			set { this.vertexArray = value ?? new Vector3[0]; }
		}

		public Vector3[] normals { get; set; }
		public Color[] colors { get; set; }
		public Vector2[] uv { get; set; }
		public Vector2[] uv2 { get; set; }

		public int vertexCount { get { return this.vertexArray.Length; } }

		public MeshTopology topology { get; private set; }

		public Bounds bounds { get; set; }

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			this.indexArray = indices ?? new int[0];
			this.topology = topology;
		}

		public void Clear()
		{
			this.vertexArray = new Vector3[0];
			this.indexArray = new int[0];
			this.normals = null;
			this.colors = null;
			this.uv = null;
			this.uv2 = null;
			this.bounds = default(Bounds);
		}

		internal Mesh Copy()
		{
			Mesh copy = (Mesh)this.MemberwiseClone();
			copy.name = this.name + " Instance";
			return copy;
		}

		public void RecalculateBounds()
		{
			if (this.vertexArray.Length == 0)
			{
				this.bounds = default(Bounds);
				return;
			}
			Vector3 lo = this.vertexArray[0], hi = lo;
			foreach (Vector3 v in this.vertexArray)
			{
				lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
				hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
			}
			this.bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
		}
	}
}
