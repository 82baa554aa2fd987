/*
 * Controls a text cursor object: it reacts to "OnShowCursor" and "OnCursorPosition" from a text
 * area. It shows or hides itself by color, starts or resets the modifiers on its transform, and
 * moves to the reported position.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AgeModifierCursor : AgeModifier
{
    /// <summary>
    /// Fully transparent, used to hide the cursor.
    /// </summary>
    Color invisible = new Color(0.0f, 0.0f, 0.0f, 0.0f);

    void OnShowCursor(bool state)
    {
        // The color is applied before the modifiers are started or reset.
        SendMessage("OnApplyColor", (state ? Color.white : invisible), SendMessageOptions.DontRequireReceiver);
        if (state)
        {
            AgeTransform.StartAllModifiers(true, false);
        }
        else
        {
            AgeTransform.ResetAllModifiers(true, false);
        }
    }

    /// <summary>
    /// The position is the text area's cursorPosition, copied straight into the transform's X and
    /// Y.
    /// </summary>
    void OnCursorPosition(Vector2 position)
    {
        AgeTransform.X = position.x;
        AgeTransform.Y = position.y;
    }
}
