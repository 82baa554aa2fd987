// Stand-in for the Unity engine's TextureFormat: the pixel layout of a texture.
namespace UnityEngine
{
	/// <summary>Pixel formats.</summary>
	public enum TextureFormat
	{
		RGBA32 = 4,
		ARGB32 = 5,
	}
}
