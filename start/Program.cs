using System;
using UnityEngine;

/// <summary>
/// Plays the engine's part: runs the player loop until Application.Quit or, given --frames N, for N frames.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Host.DataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Data");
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
}
