// Stand-in for the Unity engine's MeshTopology: how a mesh's indices form primitives.
namespace UnityEngine
{
	/// <summary>Primitive kinds of mesh indices.</summary>
	public enum MeshTopology
	{
		Triangles = 0,
		Quads = 2,
		Lines = 3,
	}
}
