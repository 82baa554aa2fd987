// Stand-in for the Unity engine's Texture: base of the image assets (size and sampling settings).
namespace UnityEngine
{
	/// <summary>Base of textures: size and sampling settings; no image is ever uploaded.</summary>
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
	}
}
