/*
 * Sizes a GUI AgeTransform to the current game resolution and offsets it by half that size. Start
 * polls each frame until the resolution service exists, applies any resolution already set, then
 * subscribes so that each change reapplies it; OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections;
using Cyrotor.Unity.Framework;

public class GameResolutionAgeScaler : MonoBehaviour
{
    #region Private fields

    private AgeTransform ageTfm;

    #endregion

    #region Mono behaviour

    private void Awake()
    {
        this.ageTfm = this.GetComponent<AgeTransform>();
    }

    IEnumerator Start()
    {
        IGameResolutionService manager = Services.GetService<IGameResolutionService>();
        // Yields one frame per check, so this component may start before the service is
        // registered.
        while (manager==null)
        {
            yield return null;

            manager = Services.GetService<IGameResolutionService>();
        }

        // CurrentResolution stays null until the manager sets one, and applying it would
        // dereference it.
        if(manager.CurrentResolution!=null)
        {
            ApplyCurrentGameResolution();
        }

        manager.OnGameResolutionChanged += OnGameResolutionChanged;
	}

    private void OnDestroy()
    {
        IGameResolutionService manager = Services.GetService<IGameResolutionService>();
        if (manager != null)
        {
            manager.OnGameResolutionChanged -= OnGameResolutionChanged;
        }
    }

    #endregion

    #region Private methods

	private void OnGameResolutionChanged()
    {
        ApplyCurrentGameResolution();
    }

	private void ApplyCurrentGameResolution()
    {
        IGameResolutionService gameResService = Services.GetService<IGameResolutionService>();
        GameResolution gameRes = gameResService.CurrentResolution;

		// Forcing same resolution because game ratio might have a different ratio and thus would stretch the GUI
		ageTfm.Width = gameRes.Width;
		ageTfm.Height = gameRes.Height;

        // Centering the GUI
        this.ageTfm.PixelOffsetLeft = -gameRes.Width/2;
        // These are integer halves: a 480 by 270 resolution gives offsets of -240 and -135.
        this.ageTfm.PixelOffsetTop = -gameRes.Height/2;
    }

    #endregion
}
