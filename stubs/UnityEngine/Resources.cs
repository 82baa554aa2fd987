// Stand-in for the Unity engine's Resources: finds only the objects the Host registered under a path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			return Resources.Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			List<Object> list;
			if (path != null && Host.resources.TryGetValue(path, out list))
			{
				return list.Find(o => o != null && systemTypeInstance.IsInstanceOfType(o));
			}
			return null;
		}

		public static Object[] LoadAll(string path)
		{
			return Resources.LoadAll(path, typeof(Object));
		}

		/// <summary>Every registered object of the type at that path or below it.</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string folder = path.TrimEnd('/');
			List<Object> found = new List<Object>();
			foreach (KeyValuePair<string, List<Object>> entry in Host.resources)
			{
				if (folder.Length == 0 || entry.Key == folder || entry.Key.StartsWith(folder + "/", StringComparison.Ordinal))
				{
					found.AddRange(entry.Value.FindAll(o => o != null && systemTypeInstance.IsInstanceOfType(o)));
				}
			}
			return found.ToArray();
		}
	}
}
