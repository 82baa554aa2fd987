// Stand-in for the Unity engine's Resolution: a screen mode.
namespace UnityEngine
{
	/// <summary>A screen size and refresh rate.</summary>
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}
}
