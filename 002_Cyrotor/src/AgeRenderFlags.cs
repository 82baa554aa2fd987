/// <summary>
/// Dirty bits of an AgeMesh, compared against AgeMesh.DirtyFlags.
/// </summary>
public static class AgeRenderFlags
{
	public const int None = 0;
	public const int Structure = AgeMesh.DirtyStructure;
	public const int Vertex = AgeMesh.DirtyVertex;
	public const int Color = AgeMesh.DirtyColor;
	public const int Uv = AgeMesh.DirtyUv;
	public const int Uv2 = AgeMesh.DirtyUv2;
}
