/*
 * A single-line text area: line breaks are stripped from typed input, which also turns on width
 * clipping. Return or keypad Enter, Up and Down each trigger their own SendMessage callback.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlTextField : AgeControlTextArea
{
    public GameObject OnValidateObject;
    public string OnValidateMethod = "";
    public string OnValidateData = "";
    public GameObject OnUpObject;
    public string OnUpMethod = "";
    public string OnUpData = "";
    public GameObject OnDownObject;
    public string OnDownMethod = "";
    public string OnDownData = "";

    /// <summary>
    /// At most one branch runs per call, tested in the order Enter, Up, Down; each callback needs
    /// both a method name and a target object.
    /// </summary>
    public override void KeyDown()
    {
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            if (!string.IsNullOrEmpty(OnValidateMethod) && OnValidateObject != null)
                OnValidateObject.SendMessage(OnValidateMethod, gameObject, SendMessageOptions.RequireReceiver);
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            if (!string.IsNullOrEmpty(OnUpMethod) && OnUpObject != null)
                OnUpObject.SendMessage(OnUpMethod, gameObject, SendMessageOptions.RequireReceiver);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            if (!string.IsNullOrEmpty(OnDownMethod) && OnDownObject != null)
                OnDownObject.SendMessage(OnDownMethod, gameObject, SendMessageOptions.RequireReceiver);
        }
    }

    /// <summary>
    /// Returning true makes KeyInput remove '\n' and '\r' and fit the text to the label width.
    /// </summary>
    protected override bool IgnoreLineFeed()
    {
        return (true);
    }
}
