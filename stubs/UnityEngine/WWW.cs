// Stand-in for the Unity engine's WWW: a download; file:// urls are read at once, other urls fail.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class WWW
	{
		private readonly byte[] data;

		private AssetBundle bundle;

		public WWW(string url)
		{
			try
			{
				this.data = File.ReadAllBytes(new Uri(url).LocalPath);
			}
			catch (Exception exception)
			{
				this.error = exception.Message;
			}
		}

		public string error { get; private set; }

		/// <summary>The bundle read from the file (holding no loadable asset), or null when the file could not be read.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (this.bundle == null && this.data != null)
				{
					this.bundle = new AssetBundle();
				}
				return this.bundle;
			}
		}
	}
}
