// Stand-in for the Unity engine's AssetBundle: a packed set of assets; none can be unpacked here, so it holds nothing.
namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		internal AssetBundle()
		{
		}

		public Object Load(string name)
		{
			return null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			this.destroyed = true;
		}
	}
}
