// Stand-in for the Unity engine's LayerMask: a bit mask of the 32 layers, and the layer names.
namespace UnityEngine
{
	/// <summary>A bit mask of layers; the names are the engine's built-in layers.</summary>
	public struct LayerMask
	{
		private static readonly string[] names = new string[32] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };

		private int m_Mask;

		/// <summary>The layer's index, or -1 when no layer has this name.</summary>
		public static int NameToLayer(string layerName)
		{
			return System.Array.IndexOf(names, layerName);
		}

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
	}
}
