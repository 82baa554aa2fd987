/*
 * Places a marker at the screen position of a tracked transform or world point, clamped inside a
 * margin rectangle, and shows an arrow toward the target only while the target is outside that
 * rectangle. An Init overload must run first, since it fetches the camera service that Update
 * uses; it can also play an icon animation and schedule self-destruction. A left click focuses the
 * camera on the target.
 */
using UnityEngine;
using Cyrotor.Unity.Framework;

public class OffscreenMarker : MonoBehaviour
{
#region Inspector variables
	// Margins for offscreen indicator
	[SerializeField] private float topMargin;
	[SerializeField] private float bottomMargin;
	[SerializeField] private float leftMargin;
	[SerializeField] private float rightMargin;

	// Distance form camera for the indicator
	[SerializeField] private float camDist;

	[SerializeField] private Transform arrowContainerTfm;
	[SerializeField] private Renderer arrowRnd;
	
	[SerializeField] private SpriteAnimationRuntime iconAnim;

#endregion

#region Private variables

	/// <summary>
	/// Negative values, including the default -1, disable self-destruction.
	/// </summary>
	private float displayDuration;

	private Vector3 trackedPos;
	/// <summary>
	/// When set, this overrides trackedPos each frame; once the transform is destroyed, the last
	/// read position is kept.
	/// </summary>
	private Transform trackedTfm;

	private IGameCameraService gameCamManager;
	
#endregion


#region public methods

	public void Init(Transform trackedTfm, float displayDuration = -1, SpriteAnimation iconAnim = null)
	{
		this.trackedTfm = trackedTfm;
		InitCommon(displayDuration, iconAnim);
	}

	public void Init(Vector3 trackedPos, float displayDuration = -1, SpriteAnimation iconAnim = null)
	{
		this.trackedPos = trackedPos;
		InitCommon(displayDuration, iconAnim);
	}

	public void UpdateTrackedTfm(Transform trackedTfm)
	{
		this.trackedTfm = trackedTfm;
	}

#endregion

#region private methods

	private void InitCommon(float displayDuration = -1, SpriteAnimation iconAnim = null)
	{
		// Inits lotsa stuffs
		gameCamManager = Services.GetService<IGameCameraService>();

		this.displayDuration = displayDuration;

		if (iconAnim != null)
		{
			this.iconAnim.AddAnimation(iconAnim);
			this.iconAnim.Play(iconAnim.name);
		}

		if(this.displayDuration >= 0)
			Invoke("Hide", this.displayDuration);
	}

	private void Hide()
	{
		Destroy(gameObject);
	}

	private Vector3 GetTrackedPos()
	{
		if (trackedTfm != null)
			trackedPos = trackedTfm.position;
		return trackedPos;
	}
	
	// Update is called once per frame
	void Update()
	{
		var gameResService = Services.GetService<IGameResolutionService>();

		GameResolution gameRes = gameResService.CurrentResolution;

		// Margins are in game-resolution pixels: 480x270 with all margins at 10 gives a rect from
		// 10 to 470 by 10 to 260.
		Rect screenShrink = new Rect(this.leftMargin, this.topMargin,
		                             gameRes.Width - (this.leftMargin + this.rightMargin),
		                             gameRes.Height - (this.topMargin + this.bottomMargin));


		Vector3 tgtPos = this.GetTrackedPos();

        Vector2 screenPos = gameCamManager.WorldToScreenPoint(tgtPos);
		Vector2 pt = new Vector2(gameRes.Width / 2f, gameRes.Height / 2f);

        Vector2 screenDir = screenPos - pt;

		bool indicatorNeeded = false;

        // Outside screen boundaries ?
        if (screenPos.x < screenShrink.xMin || screenPos.x > screenShrink.xMax)
        {
            // Nudge target back inside using raytest 
            screenDir *= (screenShrink.width/2) / Mathf.Abs(screenDir.x);
            screenPos = pt + screenDir;
			indicatorNeeded = true;
        }
        // Tested after the horizontal clamp, so a corner target is also scaled on y if it still
        // overflows.
        if (screenPos.y < screenShrink.yMin || screenPos.y > screenShrink.yMax)
        {
            // Nudge target back inside using raytest 
            screenDir *= (screenShrink.height/2) / Mathf.Abs(screenDir.y);
            screenPos = pt + screenDir;
			indicatorNeeded = true;
        }
         
        this.transform.position = gameCamManager.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, this.camDist));

		if(indicatorNeeded)
		{
			// Aims in world space from the camera support position toward the target.
			this.arrowContainerTfm.forward = tgtPos - gameCamManager.GetCamSupportPosition();
			this.arrowRnd.enabled = true;
		}
		else
		{
			this.arrowRnd.enabled = false;
		}
    }

	void OnLeftClickDown(ClickDownInfo clickInfo)
	{
		gameCamManager.Focus(GetTrackedPos());
	}

#endregion
}
