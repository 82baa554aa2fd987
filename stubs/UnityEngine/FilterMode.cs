// Stand-in for the Unity engine's FilterMode: how a texture is sampled.
namespace UnityEngine
{
	/// <summary>Texture filtering.</summary>
	public enum FilterMode
	{
		Point,
		Bilinear,
	}
}
