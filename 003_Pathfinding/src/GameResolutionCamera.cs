/*
 * Fits a camera to the game resolution. When that resolution differs from the native one, the
 * viewport shrinks and is centred. When its aspect differs from the fixed game ratio, the
 * orthographic projection is rebuilt from the game ratio. Start waits for the resolution service,
 * applies any current resolution and subscribes to changes; Update can rebuild the projection
 * after orthographic size changes.
 */
using UnityEngine;
using System.Collections;
using Cyrotor.Unity.Framework;

public class GameResolutionCamera : MonoBehaviour
{
    [SerializeField]
    private bool monitorOrthoSizeChanges=false;

    #region Private fields

    private Camera cam;

    /// <summary>
    /// Set on each apply; it tells Update whether the custom projection is in use.
    /// </summary>
    private bool differentRatio;
	private float currentRatio;

	private float previousCamOrthoSize;

    #endregion

    #region Mono behaviour

    private void Awake ()
    {
        cam = this.camera;

		previousCamOrthoSize = cam.orthographicSize;
	}
	
	IEnumerator Start()
    {
        IGameResolutionService manager = Services.GetService<IGameResolutionService>();
        while (manager==null)
        {
            yield return null;

            manager = Services.GetService<IGameResolutionService>();
        }

        if(manager.CurrentResolution!=null)
        {
            ApplyCurrentGameResolution();
        }

        manager.OnGameResolutionChanged += OnGameResolutionChanged;
	}

    private void OnDestroy()
    {
        IGameResolutionService manager = Services.GetService<IGameResolutionService>();
        if (manager!=null)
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

		GameResolution nativeRes = gameResService.NativeResolution;
		float gameRatio = gameResService.GameRatio;

		currentRatio = gameRes.Width/(float)gameRes.Height;
		Rect camRect = new Rect();

		// Camera update
		if (gameRes.Width!=nativeRes.Width || gameRes.Height!=nativeRes.Height)
        {
			// A native 1920x1080 screen with a 1280x720 game resolution gives a 0.667 by 0.667
			// viewport starting near 0.167, 0.167.
			float subWidth = gameRes.Width/(float)nativeRes.Width;
			float subHeight = gameRes.Height/(float)nativeRes.Height;

			camRect.x = (1f - subWidth)/2f;
			camRect.y = (1f - subHeight)/2f;
			camRect.width = subWidth;
			camRect.height = subHeight;

			cam.rect = camRect;

        }
		else
		{
			cam.rect = new Rect(0f,0f,1f,1f);
		}

		// This is an exact float comparison; when the ratios are equal, ResetProjectionMatrix
		// returns the camera to Unity's own projection.
		differentRatio = (currentRatio!=gameRatio);
		if(differentRatio)
		{
           UpdateCamProjectionMatrix();
        }

		else
		{
			cam.ResetProjectionMatrix();
		}
	}

	private void UpdateCamProjectionMatrix()
	{
		// Horizontal extent taken from the game ratio, so an orthographic size of 5
		// at 16:9 spans about -8.9 to 8.9.
		float left = -cam.orthographicSize*Services.GetService<IGameResolutionService>().GameRatio;
		float right = -left;
		float botom = -cam.orthographicSize;
        float top = -botom;

		cam.projectionMatrix = Matrix4x4.Ortho(left, right, botom, top, cam.nearClipPlane, cam.farClipPlane);
	}

	private void Update()
	{
		if(previousCamOrthoSize!=cam.orthographicSize)
		{
			if(this.monitorOrthoSizeChanges)
			{
				if(differentRatio)
	           		UpdateCamProjectionMatrix();
			}
		
			// Recorded even when monitoring is off, so only later size changes trigger a rebuild.
			previousCamOrthoSize=cam.orthographicSize;
		}
	}

    #endregion
}
