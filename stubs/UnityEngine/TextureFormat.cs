// Stand-in for the Unity engine's TextureFormat: the pixel layout of a texture.
namespace UnityEngine
{
	/// <summary>Pixel formats.</summary>
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
	}
}
