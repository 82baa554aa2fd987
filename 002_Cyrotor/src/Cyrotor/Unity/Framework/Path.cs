/*
 * Resolves relative paths against the folder above Unity's data path, computed once, and returns
 * rooted paths unchanged.
 */
using UnityEngine;

namespace Cyrotor.Unity.Framework
{
	public static class Path
	{
		public static string FullPath
		{
			get;
			private set;
		}

		static Path()
		{
			Path.FullPath = UnityEngine.Application.dataPath + "/..";
		}

		public static string GetFullPath(string path)
		{
			if (System.IO.Path.IsPathRooted(path))
			{
				return path;
			}
			return Path.FullPath + "/" + path;
		}
	}
}
