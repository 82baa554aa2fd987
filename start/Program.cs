using System;
using System.Linq;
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
		GameObject application = Program.CreateBootScene();
		application.GetComponent<GuiManager>().GuiSceneStateChange += (sender, e) => Debug.Log("The gui scene '" + GuiScene.Name + "' is " + e.NewState.ToString().ToLowerInvariant() + ".");
		int index = Array.IndexOf(args, "--frames");
		if (index >= 0)
		{
			Host.RunFrames(int.Parse(args[index + 1]));
		}
		else
		{
			Host.RunUntilQuit(int.MaxValue);
		}
		Debug.Log("Shown: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Cyrotor.Unity.Gui.GuiPanel>().Where(panel => panel.IsVisible).Select(panel => panel.name)));
		return 0;
	}

	/// <summary>
	/// Creates the boot scene: the application object inactive with its managers, its views, the game
	/// camera on its support and the game prefab that the game manager instantiates, and the main menu
	/// camera, with their serialised fields set as the scene sets them; then activates it. The gui scene
	/// is registered for the gui manager to load, with the main menu's background and the camera drag
	/// support.
	/// </summary>
	public static GameObject CreateBootScene()
	{
		// The game's data folder: Path resolves "Public/..." against its parent, the build output.
		Host.DataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Data");
		Host.RegisterScene(GuiScene.Name, () =>
		{
			GuiScene.Build();
			Program.CreateMainMenuBackground();
			Program.CreateCameraDragSupport();
		});
		for (int index = 0; index < GamePrefab.LayerNames.Length; index++)
		{
			Host.SetLayerName(GamePrefab.FloorLayer + index, GamePrefab.LayerNames[index]);
		}
		Scene.Singletons.Clear();
		Scene.Prefabs = new GameObject("Prefabs").transform;
		Scene.Prefabs.gameObject.SetActive(false);
		GameObject application = new GameObject("Application");
		application.SetActive(false);
		application.AddComponent<Cyrotor.Endless.Dungeons.Application>();
		foreach (Type type in Program.Managers)
		{
			application.AddComponent(type);
		}
		application.GetComponent<RuntimeManager>().Configuration = new string[] { "Dungeons" };
		application.GetComponent<GuiManager>().GuiScene = GuiScene.Name;
		application.GetComponent<GuiTooltipManager>().GuiTooltipPanelPrefab = GuiScene.TooltipPanelPrefab();
		// The tooltips also show over the paused game (the game menu): their delay runs in real time.
		application.GetComponent<GuiTooltipManager>().TimeScaleDependant = false;
		application.GetComponent<GameManager>().GamePrefab = GamePrefab.Create();
		// Clicks reach the dungeon's objects: slots, items and NPCs on the default layer, and the project's layers.
		Scene.Set(application.GetComponent<InputManager>(), "mouseClickLayerMask", (LayerMask)(1 | (((1 << GamePrefab.LayerNames.Length) - 1) << GamePrefab.FloorLayer)));
		// The mouse scrolls the camera within this many pixels of the screen's edges.
		Scene.Set(application.GetComponent<InputManager>(), "edgeScrollingBordersWidth", 5f);
		Scene.Set(application.GetComponent<GameResolutionManager>(), "gameWidth", 1280);
		Scene.Set(application.GetComponent<GameResolutionManager>(), "gameHeight", 720);
		Scene.Set(application.AddComponent<OutGameView>(), "mainMenuScreenName", "MainMenuScreen");
		Scene.Set(application.AddComponent<GameView>(), "mainMenuScreenName", "MainGameScreen");
		Scene.Set(application.AddComponent<GameLoadingView>(), "mainMenuScreenName", "GameLoadingScreen");

		// The game camera, on a support that it moves, looking down on the dungeon with -z at the top of
		// the screen and -x at its right, the directions in which the code moves it.
		GameObject support = new GameObject("CameraSupport");
		support.transform.parent = application.transform;
		GameObject camera = new GameObject("Camera");
		camera.transform.parent = support.transform;
		camera.transform.localPosition = new Vector3(0f, 100f, 0f);
		camera.transform.localRotation = Quaternion.Euler(90f, 180f, 0f);
		application.GetComponent<CameraManager>().DefaultCamera = camera.AddComponent<Camera>();
		application.GetComponent<CameraManager>().DefaultCamera.orthographic = true;
		// The custom projection of a screen of another ratio follows the zoom.
		Scene.Set(camera.AddComponent<GameResolutionCamera>(), "monitorOrthoSizeChanges", true);
		GameCameraManager gameCamera = camera.AddComponent<GameCameraManager>();
		foreach (string field in new[] { "controlsMoveSpeed", "focusMoveSpeed", "zoomSpeed" })
		{
			Scene.Set(gameCamera, field, 10f);
		}
		Scene.Set(gameCamera, "defaultScale", 2f);
		Scene.Set(gameCamera, "zoomScale", 3f);
		Scene.Set(gameCamera, "offsetMultiplier", 1f);
		Scene.Set(gameCamera, "positionTolerance", 0.01f);
		Scene.Set(gameCamera, "scaleTargetTolerance", 0.01f);
		Scene.Set(gameCamera, "zoomMinDuration", 1f);
		Scene.Set(gameCamera, "visibilityMaxXDelta", 20f);
		Scene.Set(gameCamera, "visibilityMaxZDelta", 20f);
		Scene.Set(gameCamera, "supportPositionUnit", new Vector3(0.01f, 0.01f, 0.01f));

		new GameObject("MainMenuCamera").AddComponent<Camera>().gameObject.AddComponent<MainMenuCamera>();
		application.SetActive(true);
		return application;
	}

	/// <summary>
	/// The main menu's background, behind its buttons: the mouse over the menu is covered by the gui,
	/// so a click or a drag on it stays with the menu and reaches no ground of the dungeon's camera
	/// (InputManager and CursorManager leave a covered mouse to the gui).
	/// </summary>
	private static void CreateMainMenuBackground()
	{
		Transform screen = Scene.Singletons[typeof(MainMenuScreen)].transform;
		Scene.Element<AgeControl>("Background", screen, new Rect(0f, 0f, Screen.width, Screen.height)).GetComponent<AgeTransform>().Z = -1f;
	}

	/// <summary>
	/// Under the dungeon, the ground that a drag of the camera starts from, whose cursor target raises
	/// the in-game click down event. It comes with the gui scene: its cursor target's Awake reads the
	/// gui service, which is published before that scene loads.
	/// </summary>
	private static void CreateCameraDragSupport()
	{
		Transform drag = Scene.Box(new GameObject("CameraDragSupport").transform, GamePrefab.CamDragSupportLayer, new Vector3(1000f, 0.1f, 1000f), false);
		drag.position = new Vector3(0f, -1f, 0f);
		Scene.Set(drag.gameObject.AddComponent<CameraDragSupport>(), "minScreenPositionDelta", 5f);
		drag.gameObject.AddComponent<CamDragSupportCursorTarget>();
	}
}
