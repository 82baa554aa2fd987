// Stand-in for the Unity engine's LayerMask: a bit mask of the 32 layers, and the layer names (the project's set by the host).
namespace UnityEngine
{
	/// <summary>A bit mask of layers; the names are the engine's built-in layers and those the host names for the project.</summary>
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

		public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

		internal static void SetName(int layer, string layerName)
		{
			LayerMask.names[layer] = layerName;
		}
	}
}
