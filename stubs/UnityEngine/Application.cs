// Stand-in for the Unity engine's Application: paths, play state, quitting and loading the scenes that the host registered.
namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying
		{
			get { return true; }
		}

		public static string dataPath
		{
			get { return Host.DataPath; }
		}

		public static string persistentDataPath
		{
			get { return Host.PersistentDataPath; }
		}

		/// <summary>Asks the player loop to stop; the Host ends its run after the current frame.</summary>
		public static void Quit()
		{
			Host.QuitRequested = true;
		}

		/// <summary>Builds the scene that the host registered under that name; an unknown scene answers null, as the engine does.</summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			System.Action build;
			if (levelName != null && Host.scenes.TryGetValue(levelName, out build))
			{
				build();
				return new AsyncOperation();
			}
			Debug.LogError("Level '" + levelName + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			return null;
		}
	}
}
