/*
 * Camera service that converts between world and screen coordinates and reports the game mouse
 * position. It also focuses, zooms, locks and moves the camera.
 */
using Cyrotor.Unity.Framework;
using UnityEngine;

public interface IGameCameraService : IService
{
    void ActivateCamera(bool on);

    Vector3 WorldToScreenPoint(Vector3 worldPos);

    Vector3 ScreenToWorldPoint(Vector3 screenPos);

    Ray ScreenPointToRay(Vector3 screenPos);

    Vector2 GetGameMousePosition();

    Vector2 GetGameMouseNormalizedPosition();

    Vector3 GetCamPosition();

    Vector3 GetCamSupportPosition();

    void Focus(Vector3 targetPos);

    void Zoom();

    void Unzoom();

    void Lock();

    void Unlock();

    void SetOffset(Vector3 offset);

    void MoveToward(Vector3 direction);

    void MoveByWorldDelta(Vector3 delta);

    /// <summary>
    /// One move method takes a world-space delta and the other a pixel delta, both as Vector3.
    /// </summary>
    void MoveByPixelDelta(Vector3 delta);

    void MoveTo(Vector3 position);

    void AssertVisibility(Vector3 targetPos);
}
