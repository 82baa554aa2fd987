/*
 * Every frame, replaces the camera projection with an orthographic one: its half-height is
 * orthographicSize and its half-width scales with the screen aspect.
 */
using UnityEngine;

public class OrthoProjMatrix : MonoBehaviour
{
    #region Serialized Fields
    [SerializeField]
    private float           near = 0.3f;
    [SerializeField]
    private float           far = 1000f;
    [SerializeField]
    private float           orthographicSize = 50.0f;
    #endregion

    
	// Update is called once per frame
	protected void Update () 
    {
		// Orthographic projection
        float aspectRatio = (float)(Screen.width)/(float)(Screen.height);
        // For example, at 1920x1080 with size 50, x spans about ±88.9 and y spans ±50.
        camera.projectionMatrix = Matrix4x4.Ortho(-orthographicSize * aspectRatio, orthographicSize * aspectRatio, -orthographicSize, orthographicSize, near, far);

	}
}
