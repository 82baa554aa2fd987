// Stand-in for the Unity engine's RenderTexture: a texture a camera renders into.
namespace UnityEngine
{
	/// <summary>A render target; nothing is drawn into it.</summary>
	public class RenderTexture : Texture
	{
	}
}
