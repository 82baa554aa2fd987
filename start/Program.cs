using System;
using UnityEngine;

/// <summary>
/// Plays the engine's part: creates what the boot scene holds, then runs the player loop until
/// Application.Quit or, given --frames N, for N frames.
/// </summary>
public static class Program
{
	/// <summary>
	/// The managers on the application's object, in the order the application ignites them.
	/// </summary>
	private static readonly Type[] Managers = new Type[]
	{
		typeof(RuntimeManager),
	};

	public static int Main(string[] args)
	{
		// The console shows the code's Diagnostics messages; errors and warnings already reach it.
		Cyrotor.Diagnostics.MessageLogged += message =>
		{
			if ((message.Flags & (int)Cyrotor.Diagnostics.LogType.Assertion) == 0)
			{
				Debug.Log(message.Message);
			}
		};
		Program.CreateBootScene();
		int index = Array.IndexOf(args, "--frames");
		if (index >= 0)
		{
			Host.RunFrames(int.Parse(args[index + 1]));
		}
		else
		{
			Host.RunUntilQuit(int.MaxValue);
		}
		return 0;
	}

	/// <summary>
	/// Creates the application object inactive with its managers, sets their serialised fields as
	/// the scene does, and activates it.
	/// </summary>
	public static GameObject CreateBootScene()
	{
		// The game's data folder: Path resolves "Public/..." against its parent, the build output.
		Host.DataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Data");
		GameObject application = new GameObject("Application");
		application.SetActive(false);
		application.AddComponent<Cyrotor.Endless.Dungeons.Application>();
		foreach (Type type in Program.Managers)
		{
			application.AddComponent(type);
		}
		application.GetComponent<RuntimeManager>().Configuration = new string[] { "Dungeons" };
		application.SetActive(true);
		return application;
	}
}
