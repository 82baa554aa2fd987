// Stand-in for the Unity engine's TextureWrapMode: what a texture shows outside 0..1.
namespace UnityEngine
{
	/// <summary>Texture wrapping.</summary>
	public enum TextureWrapMode
	{
		Repeat,
		Clamp,
	}
}
