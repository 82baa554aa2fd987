// Stand-in for the Unity engine's MeshFilter: holds the mesh a renderer draws.
namespace UnityEngine
{
	/// <summary>The mesh of a GameObject. Reading mesh gives this filter its own copy of a shared mesh, as the engine does.</summary>
	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			get
			{
				if (this.sharedMesh == null || this.sharedMesh.owner != this)
				{
					this.sharedMesh = this.sharedMesh == null ? new Mesh() : this.sharedMesh.Copy();
					this.sharedMesh.owner = this;
				}
				return this.sharedMesh;
			}
			set
			{
				this.sharedMesh = value;
				if (value != null)
				{
					value.owner = this;
				}
			}
		}
	}
}
