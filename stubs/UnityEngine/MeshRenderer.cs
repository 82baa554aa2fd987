// Stand-in for the Unity engine's MeshRenderer: the renderer of a MeshFilter's mesh.
namespace UnityEngine
{
	/// <summary>Renders the mesh of the object's MeshFilter (nothing is drawn).</summary>
	public class MeshRenderer : Renderer
	{
	}
}
