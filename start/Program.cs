using System;
using System.Reflection;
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
		typeof(RuntimeManager), typeof(SteamManager), typeof(SteamNetworkingManager), typeof(SessionManager),
		typeof(GameManager), typeof(GameControlManager), typeof(GuiManager), typeof(GameEventManager),
		typeof(LocalizationManager), typeof(SerializationManager), typeof(GuiTooltipManager), typeof(ViewManager),
		typeof(CameraManager), typeof(CursorManager), typeof(InputManager), typeof(GameResolutionManager),
		typeof(AudioManager), typeof(AudioVolumeManager),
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
	/// Creates the application object inactive with its managers, its views and the game camera
	/// below it, sets their serialised fields as the scene does, and activates it.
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
		application.GetComponent<GuiManager>().GuiScene = "Gui";
		Program.Set(application.GetComponent<GameResolutionManager>(), "gameWidth", 1280);
		Program.Set(application.GetComponent<GameResolutionManager>(), "gameHeight", 720);
		Program.Set(application.AddComponent<OutGameView>(), "mainMenuScreenName", "MainMenuScreen");
		Program.Set(application.AddComponent<GameView>(), "mainMenuScreenName", "MainGameScreen");
		Program.Set(application.AddComponent<GameLoadingView>(), "mainMenuScreenName", "GameLoadingScreen");

		// The game camera, on a support that it moves.
		GameObject support = new GameObject("CameraSupport");
		support.transform.parent = application.transform;
		GameObject camera = new GameObject("Camera");
		camera.transform.parent = support.transform;
		application.GetComponent<CameraManager>().DefaultCamera = camera.AddComponent<Camera>();
		Program.Set(camera.AddComponent<GameCameraManager>(), "defaultScale", 2f);
		application.SetActive(true);
		return application;
	}

	private static void Set(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
