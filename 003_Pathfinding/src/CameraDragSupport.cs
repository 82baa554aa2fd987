/*
 * Turns a held left click into camera panning. A press records where it started. Once the mouse
 * moves at least minScreenPositionDelta pixels from that point, dragging begins. From then on,
 * each frame the mouse's pixel movement since the last frame goes to the camera service's
 * MoveByPixelDelta. Releasing the button ends the drag.
 */
using UnityEngine;

using Cyrotor.Unity.Framework;

/// <summary>
/// Handles drag controls for camera movement on a given level
/// </summary>
public class CameraDragSupport : SingletonMonoBehaviour
{
  [SerializeField]
  private float minScreenPositionDelta;
 
  private IGameCameraService gameCameraManager;
  private IInputService inputManager;

  private bool isClicked;
  private Vector3 clickScreenPosition;
  private Vector3 dragPreviousMousePosition;

  #region MonoBehaviour

  public bool IsDragging { get; private set; }

  #endregion

  #region Callbacks

  void OnLeftClickDown(ClickDownInfo clickInfo)
  {
    isClicked = true;
    IsDragging = false;
    clickScreenPosition = Input.mousePosition;
  }

  void OnLeftClickUp(ClickUpInfo clickInfo)
  {
    isClicked = false;
    IsDragging = false;
  }

  #endregion

  #region MonoBehaviour Methods

  void Update()
  {
    if (isClicked)
    {
      if (!IsDragging)
      {        
        // Comparing squared lengths avoids a square root: with a threshold of 5 pixels, a drag
        // starts at sqrMagnitude 25.
        if ((clickScreenPosition - Input.mousePosition).sqrMagnitude >= minScreenPositionDelta * minScreenPositionDelta)
        {
          IsDragging = true;
          // Starting from the current position keeps the threshold distance out of the first
          // camera move.
          dragPreviousMousePosition = Input.mousePosition;
        }
      }

      if (IsDragging)
      {
        if (gameCameraManager == null)
        {
          // The camera service is fetched lazily on the first drag.
          gameCameraManager = Services.GetService<IGameCameraService>();
        }

        // The delta is previous minus current, so it points against the mouse motion.
        gameCameraManager.MoveByPixelDelta(dragPreviousMousePosition - Input.mousePosition);

        dragPreviousMousePosition = Input.mousePosition;
      }
    }
    
  }

  #endregion
}
