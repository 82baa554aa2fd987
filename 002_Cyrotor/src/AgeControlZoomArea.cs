/*
 * Turns mouse-wheel increments into zoom-in or zoom-out callbacks when their size reaches
 * IncrementTrigger.
 */
using UnityEngine;
using Cyrotor;

[ExecuteInEditMode]
public class AgeControlZoomArea : AgeControl
{
    public GameObject OnZoomInObject;
    public object OnZoomInDataObject;
    public string OnZoomInMethod = "";
    public string OnZoomInData = "";
    public GameObject OnZoomOutObject;
    public object OnZoomOutDataObject;
    public string OnZoomOutMethod = "";
    public string OnZoomOutData = "";
    [SerializeField]
    private float incrementTrigger = 1.0f;

    public float IncrementTrigger
    {
        get { return incrementTrigger; }
        set { incrementTrigger = value; }
    }

    /// <summary>
    /// Example with a trigger of 1.0: an increment of 0.5 does nothing, 1.2 zooms in and -1.0 zooms
    /// out. With a trigger of 0, an increment of 0 takes the first branch and zooms in.
    /// </summary>
    public override void MouseWheel(float increment)
    {
        if (increment >= 0 && increment >= incrementTrigger)
        {
            if (OnZoomInObject && !string.IsNullOrEmpty(OnZoomInMethod))
                OnZoomInObject.SendMessage(OnZoomInMethod, gameObject, SendMessageOptions.RequireReceiver);
        }
        else if (increment <= 0 && increment <= -incrementTrigger)
        {
            if (OnZoomOutObject && !string.IsNullOrEmpty(OnZoomOutMethod))
                OnZoomOutObject.SendMessage(OnZoomOutMethod, gameObject, SendMessageOptions.RequireReceiver);
        }
    }
}
