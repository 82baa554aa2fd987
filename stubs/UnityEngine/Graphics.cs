// Stand-in for the Unity engine's Graphics: immediate drawing; nothing is drawn.
namespace UnityEngine
{
	/// <summary>Immediate drawing calls; there is no display, so they draw nothing.</summary>
	public static class Graphics
	{
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
		{
		}
	}
}
