// Stand-in for the Unity engine's PlayerPrefs: typed key/value preferences kept in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private const string StringKind = "s:";
		private const string IntKind = "i:";
		private const string FloatKind = "f:";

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

		public static bool HasKey(string key)
		{
			return PlayerPrefs.Entries.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			PlayerPrefs.Entries.Remove(key);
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

		public static int GetInt(string key, int defaultValue = 0)
		{
			string value = PlayerPrefs.Get(key, IntKind);
			return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
		}

		public static void SetInt(string key, int value)
		{
			PlayerPrefs.Entries[key] = IntKind + value.ToString(CultureInfo.InvariantCulture);
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string value = PlayerPrefs.Get(key, FloatKind);
			return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value)
		{
			PlayerPrefs.Entries[key] = FloatKind + value.ToString("R", CultureInfo.InvariantCulture);
		}

		/// <summary>Writes every preference to the file.</summary>
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(PlayerPrefs.FilePath, JsonSerializer.Serialize(PlayerPrefs.Entries));
		}
	}
}
