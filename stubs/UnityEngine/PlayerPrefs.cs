// Stand-in for the Unity engine's PlayerPrefs: typed key/value preferences kept in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private const string StringKind = "s:";

		private static Dictionary<string, string> entries;

		private static string FilePath
		{
			get { return System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		private static Dictionary<string, string> Entries
		{
			get
			{
				if (PlayerPrefs.entries == null)
				{
					string path = PlayerPrefs.FilePath;
					PlayerPrefs.entries = File.Exists(path)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
						: new Dictionary<string, string>();
				}
				return PlayerPrefs.entries;
			}
		}

		/// <summary>Drops the values kept in memory, so that they are read again from the file.</summary>
		internal static void Forget()
		{
			PlayerPrefs.entries = null;
		}

		private static string Get(string key, string kind)
		{
			string value;
			return PlayerPrefs.Entries.TryGetValue(key, out value) && value.StartsWith(kind) ? value.Substring(kind.Length) : null;
		}

		public static string GetString(string key)
		{
			return PlayerPrefs.GetString(key, string.Empty);
		}

		public static string GetString(string key, string defaultValue)
		{
			return PlayerPrefs.Get(key, StringKind) ?? defaultValue;
		}

		public static void SetString(string key, string value)
		{
			PlayerPrefs.Entries[key] = StringKind + value;
		}

		/// <summary>Writes every preference to the file.</summary>
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(PlayerPrefs.FilePath, JsonSerializer.Serialize(PlayerPrefs.Entries));
		}
	}
}
