/*
 * Holds a type-tagged width/height record and a manager that registers itself as the game
 * resolution service. On binding, the manager derives three candidates from the inspector design
 * size and the monitor's native resolution: the largest whole multiple of the design size, the
 * largest design-ratio size that fits the screen, and the full native size. It then restores the
 * saved choice. Every setter goes through SetGameResolution, which stores CurrentResolution and
 * raises OnGameResolutionChanged for listeners such as the camera and GUI scalers.
 */
using UnityEngine;
using System.Collections;
using Cyrotor;
using Cyrotor.Unity.Framework;

/// <summary>
/// The copy constructors take width and height from their source but a new type, so one size can
/// carry a different tag.
/// </summary>
public class GameResolution
{
	public GameResolutionType Type;
	public int Width;
	public int Height;

	public GameResolution()
	{
	}

	public GameResolution(GameResolutionType type, int width, int height)
	{
		this.Type = type;
		this.Width = width;
		this.Height = height;
	}

	public GameResolution(GameResolutionType type, Resolution res)
	{
		this.Type = type;
		this.Width = res.width;
		this.Height = res.height;
	}

	public GameResolution(GameResolutionType type, GameResolution res)
	{
		this.Type = type;
		this.Width = res.Width;
		this.Height = res.Height;
	}
}


// States the game resolution and ratio + manages different game resolution settings
public class GameResolutionManager : Cyrotor.Unity.Framework.Manager, IGameResolutionService
{
	/// <summary>
	/// Carries no arguments, so listeners reread CurrentResolution from the service. It is raised
	/// on every set, including the first one during binding and when the same resolution is set
	/// again.
	/// </summary>
	public event OnGameResolutionChangedEventHandler OnGameResolutionChanged;

    #region Inspector fields

    [SerializeField]
	private int gameWidth;
	[SerializeField]
	private int gameHeight;

    #endregion

    #region Public properties
    // Game resolution always remains the same even though resolution settings available by player may change
	public float GameWidth
	{
		get
		{
			return this.gameWidth;
		}
	}

	public float GameHeight
	{
		get
		{
			return this.gameHeight;
		}
	}

	public float GameRatio { get; private set; }	// Game ratio is fixed width/height

	public GameResolution CurrentResolution { get; private set; }

	public GameResolution NativeResolution { get; private set; }

	/// <summary>
	/// Null when the native screen is smaller than the design size on either axis.
	/// </summary>
	public GameResolution BestPixelPerfectResolution { get; private set; }
	public GameResolution BestStrechedSameRatioResolution { get; private set; }
	public GameResolution FullStrechedResolution { get; private set; }

    #endregion

    #region Private fields

	private float nativeRatio;

	private readonly StaticString registryGameResolutionKey = "Options/GFX/GameResolution";
	private readonly StaticString registryBestPixelPerfectResValue = "BestPixelPerfect";
	private readonly StaticString registryBestStretchedSameRatioResValue = "BestStretchedSameRatio";
	private readonly StaticString registryFullStretchedResValue = "FullStretched";

	#endregion

	#region Manager methods
	public override IEnumerator BindServices()
	{
		yield return base.BindServices();
		
		Services.AddService<IGameResolutionService>(this);

		// Defining game/manager ratios
		this.GameRatio = gameWidth/(float)gameHeight;
		this.NativeResolution = new GameResolution(GameResolutionType.Native, Screen.currentResolution);
		this.nativeRatio = NativeResolution.Width/(float)NativeResolution.Height;

        // Pixel perfect resolution
        int bestPixelMultiplier = Mathf.Min(Mathf.FloorToInt(NativeResolution.Width/(float)gameWidth), Mathf.FloorToInt(NativeResolution.Height/(float)gameHeight));

		if(bestPixelMultiplier>=1)
		{
			this.BestPixelPerfectResolution = new GameResolution(GameResolutionType.BestPixelPerfect, bestPixelMultiplier*gameWidth, bestPixelMultiplier*gameHeight);
        }
		else
		{
			Diagnostics.LogError("No pixel perfect resolution found!");
		}

		// A 16:9 design on a 1280x1024 screen is wider, so the width stays 1280 and the height
		// becomes round(1280/1.778)=720; a 4:3 design on 1920x1080 gives round(1.333*1080)=1440 by
		// 1080.
		if(this.GameRatio>nativeRatio)
		{
			this.BestStrechedSameRatioResolution = new GameResolution(GameResolutionType.BestStrechedSameRatio, NativeResolution.Width, Mathf.RoundToInt(NativeResolution.Width/this.GameRatio));
		}
		else 	if(this.GameRatio<nativeRatio)
		{
			this.BestStrechedSameRatioResolution = new GameResolution(GameResolutionType.BestStrechedSameRatio, Mathf.RoundToInt(this.GameRatio*NativeResolution.Height), NativeResolution.Height);
		}
		else
		{
			this.BestStrechedSameRatioResolution = new GameResolution(GameResolutionType.BestStrechedSameRatio, NativeResolution);
		}

		this.FullStrechedResolution = new GameResolution(GameResolutionType.FullStreched, NativeResolution.Width, NativeResolution.Height);

		// Sets the screen to its native size, not fullscreen, before the saved game resolution is
		// restored.
		Screen.SetResolution(NativeResolution.Width, NativeResolution.Height, false);

		this.RestoreSavedGameResolution();
	}

	#endregion

	#region Public methods
	// Retrieves the resolution used in the last league played by the user
	public void RestoreSavedGameResolution()
	{
		// A missing or unknown value, or pixel perfect on a screen that has none, falls back to
		// best stretched same ratio.
		string savedGameResKey = Cyrotor.Unity.Framework.Application.Registry.GetValue(this.registryGameResolutionKey);

		if((savedGameResKey==this.registryBestPixelPerfectResValue)
           &&(this.BestPixelPerfectResolution!=null) )
        {
			SetBestPixelPerfectResolution();
		}
		else if(savedGameResKey==this.registryFullStretchedResValue)
		{
			SetFullStrechedResolution();
		}
		else
		{
			SetBestStrechedSameRatioResolution();
		}
	}
	
	// Saves the current resolution
	public void SaveCurrentGameResolution()
	{
		// Only the three selectable types are saved; any other type, such as Native, logs an error
		// and leaves the registry as it was.
		StaticString saveString = null;
		switch(CurrentResolution.Type)
		{
			case GameResolutionType.BestPixelPerfect:saveString=registryBestPixelPerfectResValue; break;
			case GameResolutionType.BestStrechedSameRatio:saveString=registryBestStretchedSameRatioResValue; break;
			case GameResolutionType.FullStreched:saveString=registryFullStretchedResValue; break;
			default : Diagnostics.LogError("Cannot save "+CurrentResolution.Type+" resolution!"); return;
		}
		Cyrotor.Unity.Framework.Application.Registry.SetValue(registryGameResolutionKey, saveString);
	}

	public void SetGameResolutionType(GameResolutionType resolutionType)
	{
		switch(resolutionType)
		{
			case GameResolutionType.BestPixelPerfect:SetBestPixelPerfectResolution(); break;
			case GameResolutionType.BestStrechedSameRatio:SetBestStrechedSameRatioResolution(); break;
			case GameResolutionType.FullStreched:SetFullStrechedResolution(); break;
			default : Diagnostics.LogError("Cannot set "+resolutionType+" resolution!"); return;
		}
	}
	
	public void SetBestPixelPerfectResolution()
	{
		if(this.BestPixelPerfectResolution==null)
		{
			Diagnostics.LogError("No pixel perfect resolution found!");
			return;
		}

		SetGameResolution(BestPixelPerfectResolution);
	}
	
	public void SetBestStrechedSameRatioResolution()
	{
		SetGameResolution(BestStrechedSameRatioResolution);
	}
	
	public void SetFullStrechedResolution()
	{
		SetGameResolution(FullStrechedResolution);
	}

	private void SetGameResolution(GameResolution resolution)
	{
		this.CurrentResolution = resolution;

		if(this.OnGameResolutionChanged!=null)
		{
			this.OnGameResolutionChanged();
		}
	}

	#endregion
}
