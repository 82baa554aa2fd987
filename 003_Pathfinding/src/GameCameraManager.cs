using UnityEngine;
using System.Collections;
using Cyrotor.Unity.Framework;
using Cyrotor.Endless.Dungeons;
using Cyrotor.Unity.View;

/// <summary>
/// the GameCameraManager implements the <see cref="IGameCameraService"/>
/// </summary>
public class GameCameraManager : Manager, IService, IGameCameraService
{

  [SerializeField]
  private float controlsMoveSpeed;

  [SerializeField]
  private float focusMoveSpeed;
  [SerializeField]
  private float visibilityMaxXDelta;

  [SerializeField]
  private float visibilityMaxZDelta;

  [SerializeField]
  private float offsetMultiplier;

  [SerializeField]
  private float positionTolerance;

  [SerializeField]
  private float defaultScale;

  [SerializeField]
  private float zoomSpeed;

  [SerializeField]
  private float zoomScale;

  [SerializeField]
  private float scaleTargetTolerance;

  [SerializeField]
  private float zoomMinDuration;

  private float currentScale;

  [SerializeField]
  private Vector3 supportPositionUnit;

  [SerializeField]
  private Vector3 supportPositionOffset;

  private Transform supportTfm;

  private Vector3 supportTheoricalPos;

  private Vector3 targetPos;

  private Vector3 targetZoom;

  private Vector3 offset;

  private Vector3 moveDirection;

  private bool isLocked;

  private bool isZoomed;

  private IGameEventService gameEventManager;

  private IGameResolutionService gameResManager;

  private float unzoomMinTime;

  private bool needUnzoom;

  public GameCameraManager() { }

  #region Manager Overrides
  /// <summary>
  /// BindServices implementation of the <see cref="Manager"/>
  /// </summary>
  /// <see cref="Manager.BindServices"/>
  public override System.Collections.IEnumerator BindServices()
  {
    yield return base.BindServices();

    // Records a pending state while the event and resolution services are bound.
    base.SetLastError(0, "Waiting for service dependencies...");
    yield return base.BindService<IGameEventService>((service) => this.gameEventManager = service);
    yield return base.BindService<IGameResolutionService>((service) => this.gameResManager = service);

    this.supportTfm = this.transform.parent;

    // Sets the orthographic size to half the game height divided by the scale; with a height of
    // 720 and a scale of 2 this gives 180.
    this.camera.orthographicSize = Services.GetService<IGameResolutionService>().GameHeight / (2.0f * this.defaultScale);
    this.currentScale = this.defaultScale;

    // Publish the service
    Services.AddService<IGameCameraService>(this);
  }
  #endregion

  #region IGameCameraService

  public Vector3 WorldToScreenPoint(Vector3 worldPos)
  {
    // fetch the current sizes
    Vector2 screenPos = this.camera.WorldToScreenPoint(worldPos);

    // compute deltas
    GameResolution currentRes = this.gameResManager.CurrentResolution;
    GameResolution nativeRes = this.gameResManager.NativeResolution;
    // Removes half the difference between native and current resolution so positions are relative
    // to the centered game area; a 1920 native width with 1280 current subtracts 320.
    screenPos.x -= (nativeRes.Width - currentRes.Width) / 2f;
    screenPos.y -= (nativeRes.Height - currentRes.Height) / 2f;

    // return the screen position
    return screenPos;
  }

  /// <summary>
  /// ScreenToWorldPoint implementation of the <see cref="IGameCameraService"/>
  /// </summary>
  /// <see cref="Camera.ScreenToWorldPoint"/>
  public Vector3 ScreenToWorldPoint(Vector3 screenPos)
  {
    // fetch the current sizes
    GameResolution currentRes = this.gameResManager.CurrentResolution;
    GameResolution nativeRes = this.gameResManager.NativeResolution;
    // Reverse of the WorldToScreenPoint shift, adding the centering offset back before projecting.
    screenPos.x += (nativeRes.Width - currentRes.Width) / 2f;
    screenPos.y += (nativeRes.Height - currentRes.Height) / 2f;

    return this.camera.ScreenToWorldPoint(screenPos);
  }

  /// <summary>
  /// ScreenPointToRay implementation of the <see cref="IGameCameraService"/>
  /// </summary>
  /// <see cref="Camera.ScreenPointToRay"/>
  public Ray ScreenPointToRay(Vector3 screenPos)
  {
    return this.camera.ScreenPointToRay(screenPos);
  }

  /// <summary>
  /// GameMousePosition implementation of the <see cref="IGameCameraService"/>
  /// </summary>
  public Vector2 GetGameMousePosition()
  {
    // fetch the game relative mouse position
    Vector2 mousePos = (Vector2)Input.mousePosition;

    // compute deltas
    GameResolution currentRes = this.gameResManager.CurrentResolution;
    GameResolution nativeRes = this.gameResManager.NativeResolution;

    mousePos.x -= (nativeRes.Width - currentRes.Width) / 2f;
    mousePos.y -= (nativeRes.Height - currentRes.Height) / 2f;

    // return the mouse position
    return mousePos;
  }

  public Vector2 GetGameMouseNormalizedPosition()
  {
    // get the game relative mouse position
    Vector2 mousePos = this.GetGameMousePosition();

    // get the current resolution
    GameResolution currentRes = this.gameResManager.CurrentResolution;

    // normalize each values between 0 and 1
    mousePos.x /= currentRes.Width;
    // Divides by the current resolution, giving 0 to 1 inside the game area; values go outside
    // that range when the mouse is beyond it.
    mousePos.y /= currentRes.Height;

    // return the normalized mouse position
    return mousePos;
  }

  /// <summary>
  /// ActivateCamera implementation of the <see cref="IGameCameraService"/>
  /// </summary>
  /// <param name="on"></param>
  public void ActivateCamera(bool on)
  {
    this.camera.enabled = on;
  }

  /// <summary>
  /// GetCamPosition implementation of the <see cref="IGameCameraService"/>
  /// </summary>
  public Vector3 GetCamPosition()
  {
    return this.camera.transform.position;
  }

  public Vector3 GetCamSupportPosition()
  {
    return this.camera.transform.parent.position;
  }

  /// <summary>
  /// Focus implementation of the <see cref="IGameCameraService"/>
  /// </summary>
  /// <param name="targetPos"></param>
  public void Focus(Vector3 targetPos)
  {
    this.targetPos = targetPos;
  }

  /// <summary>
  /// Zoom implementation of the <see cref="IGameCameraService"/>
  /// </summary>
  public void Zoom()
  {
    // Zoomed state lasts at least zoomMinDuration; the next in-game click requests the unzoom.
    this.isZoomed = true;
    this.unzoomMinTime = Time.time + this.zoomMinDuration;
    this.needUnzoom = false;
    // A one-shot subscription, because the handler unsubscribes itself when the click arrives.
    this.gameEventManager.OnInGameClickDown += this.OnInGameClickDown;
  }

  public void Unzoom()
  {
    this.isZoomed = false;
  }

  /// <summary>
  /// Lock implementation of the <see cref="IGameCameraService"/>
  /// </summary>
  public void Lock()
  {
    this.isLocked = true;
  }

  /// <summary>
  /// Unlock implementation of the <see cref="IGameCameraService"/>
  /// </summary>
  public void Unlock()
  {
    this.isLocked = false;
  }

  /// <summary>
  /// SetOffset implementation of the <see cref="IGameCameraService"/>
  /// </summary>
  public void SetOffset(Vector3 offset)
  {
    this.offset = offset;
  }

  public void MoveToward(Vector3 direction)
  {
    if (this.isLocked)
    {
      return;
    }

    // Keyboard directions add up each frame, and Update clears them after applying.
    this.moveDirection += direction;
  }

  public void MoveByWorldDelta(Vector3 delta)
  {
    if (this.isLocked)
    {
      return;
    }

    // Resetting the target to the moved position stops the focus lerp from pulling the camera
    // back.
    this.supportTheoricalPos += delta;
    this.targetPos = this.supportTheoricalPos;
  }

  public void MoveByPixelDelta(Vector3 delta)
  {
    Dungeon dungeon = SingletonManager.Get<Dungeon>();
    // Converts pixels to world units through the game-to-screen ratio, the dungeon container scale
    // and the zoom; axes are negated so the world follows the cursor, and screen y maps to world
    // z.
    this.MoveByWorldDelta(
      new Vector3(
        -delta.x * (this.gameResManager.GameWidth / this.gameResManager.CurrentResolution.Width) * dungeon.ContainerScale.x / this.currentScale,
        0,
        -delta.y * (this.gameResManager.GameHeight / this.gameResManager.CurrentResolution.Height) * dungeon.ContainerScale.z / this.currentScale));
  }

  /// <summary>
  /// MoveTo implementation of the <see cref="IGameCameraService"/>
  /// </summary>
  /// <param name="position"></param>
  public void MoveTo(Vector3 position)
  {
    if (this.isLocked)
    {
      return;
    }

    this.supportTheoricalPos = position;
    this.targetPos = this.supportTheoricalPos;
  }

  /// <summary>
  /// Shifts the focus target only as far as needed to keep targetPos within the max X and Z deltas;
  /// with a max of 5 and dx of 8, x moves by 3.
  /// </summary>
  public void AssertVisibility(Vector3 targetPos)
  {
    float x = this.targetPos.x;
    float dx = (targetPos - this.targetPos).x;
    float adx = Mathf.Abs(dx);
    if (adx > this.visibilityMaxXDelta)
    {
      x += Mathf.Sign(dx) * (adx - this.visibilityMaxXDelta);
    }

    float z = this.targetPos.z;
    float dz = (targetPos - this.targetPos).z;
    float adz = Mathf.Abs(dz);
    if (adz > this.visibilityMaxZDelta)
    {
      z += Mathf.Sign(dz) * (adz - this.visibilityMaxZDelta);
    }

    // The y component is always reset to zero.
    this.targetPos = new Vector3(x, 0, z);
  }
  #endregion

  private void OnInGameClickDown(MouseButton mouseButton)
  {
    this.gameEventManager.OnInGameClickDown -= this.OnInGameClickDown;

    // A click made before the minimum zoom time is deferred, and Update then unzooms once the time
    // is up.
    if (Time.time >= this.unzoomMinTime)
    {
      this.Unzoom();
    }
    else
    {
      this.needUnzoom = true;
    }
  }

  void Update()
  {
    // If the camera is being controlled via the keyboard, then rely on that input to move it
    if (this.moveDirection.sqrMagnitude > 0)
    {
      // Keyboard motion is normalized, so diagonal moves are no faster, and it takes priority over
      // the focus lerp during that frame.
      this.supportTheoricalPos += this.moveDirection.normalized * Cyrotor.Endless.Dungeons.Application.GetRealtimeDelta() * this.controlsMoveSpeed;
      this.targetPos = this.supportTheoricalPos;
      this.moveDirection = Vector3.zero;
    }
    else
    {
      // Move toward the target position.
      Vector3 destinationPos = this.targetPos + this.offset * this.offsetMultiplier;
      Vector3 toTarget = destinationPos - this.supportTheoricalPos;

      if (toTarget.sqrMagnitude > (this.positionTolerance * this.positionTolerance))
      {
        // An exponential approach using the realtime delta, so it continues while game time is
        // paused; it stops within positionTolerance.
        this.supportTheoricalPos = Vector3.Lerp(this.supportTheoricalPos, destinationPos, Cyrotor.Endless.Dungeons.Application.GetRealtimeDelta() * this.focusMoveSpeed);
      }
    }

    float targetScale = this.isZoomed ? this.zoomScale : this.defaultScale;
    float scaleDelta = Mathf.Abs(this.currentScale - targetScale);
    if (scaleDelta > this.scaleTargetTolerance)
    {
      // Once the scale is within scaleTargetTolerance it snaps to the target so the lerp does not
      // creep forever.
      this.currentScale = Mathf.Lerp(this.currentScale, targetScale, Cyrotor.Endless.Dungeons.Application.GetRealtimeDelta() * this.zoomSpeed);
    }
    else if (this.camera.orthographicSize != targetScale)
    {
      this.currentScale = targetScale;
    }

    if (this.needUnzoom && Time.time >= this.unzoomMinTime)
    {
      this.Unzoom();
      this.needUnzoom = false;
    }

    // Snaps the support to multiples of supportPositionUnit plus a unit-scaled offset, while
    // supportTheoricalPos keeps the unrounded position for smooth motion.
    this.supportTfm.position = this.supportTheoricalPos.DivideBy(this.supportPositionUnit).Round().MultiplyBy(this.supportPositionUnit) + this.supportPositionOffset.MultiplyBy(this.supportPositionUnit);

    // Recomputed every frame from currentScale, so zoom changes show immediately.
    this.camera.orthographicSize = Services.GetService<IGameResolutionService>().GameHeight / (2.0f * this.currentScale);
  }
}
