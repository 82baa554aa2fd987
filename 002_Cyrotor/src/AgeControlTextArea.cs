/*
 * A text-entry control that adds each frame's typed input to a child label, handles backspaces,
 * can strip line breaks, filters to an allowed character set, then clips by character count and,
 * in single-line mode, by pixel width. Hover and focus are kept in one interaction state, which is
 * broadcast to child objects as "OnUpdateInteraction". The cursor's place and visibility are
 * broadcast as "OnCursorPosition" and "OnShowCursor" for child components to act on. Change,
 * gain-focus and lose-focus callbacks are method-name strings sent by SendMessage to configurable
 * objects. At play time the label is cached in Awake; in the editor it is looked up on each
 * access.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlTextArea : AgeControl
{
    /// <summary>
    /// Zero or a negative value turns off the character-count cap; KeyInput truncates only when
    /// this is positive.
    /// </summary>
    public int TextMaxLength = -1;
    /// <summary>
    /// When empty, the filter in KeyInput is skipped and any character is kept.
    /// </summary>
    public string ValidChars = "";
    public GameObject OnChangeObject;
    public string OnChangeMethod = "";
    public string OnChangeData = "";
    public GameObject OnGainFocusObject;
    public string OnGainFocusMethod = "";
    public string OnGainFocusData = "";
    public GameObject OnLoseFocusObject;
    public string OnLoseFocusMethod = "";
    public string OnLoseFocusData = "";

    /// <summary>
    /// Written by ComputeCursor from the label's margin, font and line count, then sent to the
    /// children; it is not read anywhere else here.
    /// </summary>
    protected Vector2 cursorPosition = Vector2.zero;

    /// <summary>
    /// On follows focus and Hover follows mouse-over; the whole value is what children receive in
    /// NotifyChange.
    /// </summary>
    private AgeControlInteractionState interactionState;
    private AgePrimitiveLabel privateLabel;
    private string newText;

    /// <summary>
    /// In the editor Awake may not have run, so the child label is searched on each access; at play
    /// time the reference cached in Awake is returned.
    /// </summary>
    public AgePrimitiveLabel AgePrimitiveLabel
    {
        get
        {
            if (Application.isPlaying)
                return privateLabel;
            else
                return GetComponentInChildren<AgePrimitiveLabel>();
        }
    }

    public bool Focused
    {
        get { return (interactionState.On); }
        private set
        {
            if (interactionState.On != value) interactionState.On = value;
        }
    }

    public bool Hovered
    {
        get { return (interactionState.Hover); }
        private set
        {
            if (interactionState.Hover != value) interactionState.Hover = value;
        }
    }

    public override bool IsKeyExclusive
    {
        get { return (true); }
    }

    /// <summary>
    /// NotifyChange runs only when hover actually turns on, so a repeated enter does not broadcast
    /// again; MouseLeave mirrors this.
    /// </summary>
    public override void MouseEnter(Vector2 cursor)
    {
        if (!Hovered)
        {
            Hovered = true;
            NotifyChange();
        }
        base.MouseEnter(cursor);
    }

    public override void MouseLeave(Vector2 cursor)
    {
        if (Hovered)
        {
            Hovered = false;
            NotifyChange();
        }
        base.MouseLeave(cursor);
    }

    /// <summary>
    /// Builds the candidate text from the label text plus this frame's Input.inputString, then runs
    /// these passes in order: backspaces, line-break removal, character filter, length cap, width
    /// fit. Backspaces must come first, because the character filter would otherwise drop a '\b'
    /// whose ValidChars list lacks it before it could erase anything.
    /// </summary>
    public override void KeyInput()
    {
        if (AgePrimitiveLabel != null)
        {
            newText = AgePrimitiveLabel.Text;
            newText += Input.inputString;
            // Delete
            bool loop = true;
            // Each '\b' erases itself and the character before it, working from the first one forward;
            // a '\b' at index 0 has nothing before it and is dropped alone. Example: "ab\b\bc"
            // becomes "a\bc" and then "c".
            while (loop)
            {
                loop = false;
                int index = newText.IndexOf('\b');
                if (index > 0)
                {
                    newText = newText.Remove(index - 1, 2);
                    loop = true;
                }
                else if (index == 0)
                {
                    newText = newText.Remove(0, 1);
                    loop = true;
                }
                // Line-break removal runs inside the backspace loop, dropping the last '\n' and
                // the last '\r' on each pass and looping until none are left. Example: "a\r\nb"
                // becomes "ab".
                if (IgnoreLineFeed())
                {
                    // Line feed \n
                    index = newText.LastIndexOf('\n');
                    if (index >= 0)
                    {
                        newText = newText.Remove(index, 1);
                        loop = true;
                    }
                    // Line feed \r
                    index = newText.LastIndexOf('\r');
                    if (index >= 0)
                    {
                        newText = newText.Remove(index, 1);
                        loop = true;
                    }
                }
            }
            // Valid chars
            if (!string.IsNullOrEmpty(ValidChars) && newText.Length > 0)
            {
                // After each removal the scan starts again at index 0. Example with ValidChars
                // "0123456789": "1a2b" becomes "12b" and then "12".
                loop = true;
                while (loop)
                {
                    loop = false;
                    for (int i = 0; i < newText.Length; i++)
                    {
                        bool valid = false;
                        for (int j = 0; j < ValidChars.Length; j++)
                        {
                            if (newText[i] == ValidChars[j]) valid = true;
                        }
                        if (!valid)
                        {
                            newText = newText.Remove(i, 1);
                            loop = true;
                            break;
                        }
                    }
                }
            }

            // Check max length
            if (TextMaxLength > 0 && newText.Length > TextMaxLength) newText = newText.Substring(0, TextMaxLength);

            // If not multiline, check label length
            if (IgnoreLineFeed() && AgePrimitiveLabel.Font != null)
            {
                // Uses the label's CleanLine buffer as scratch space. Characters are trimmed from
                // the end one at a time and the line is measured again, until it fits the label
                // transform's Width or the text is empty.
                AgeUtils.CleanLine(newText, ref AgePrimitiveLabel.CleanLine);
                float width = AgePrimitiveLabel.Font.ComputeTextWidth(AgePrimitiveLabel.CleanLine.ToString());
                float maxWidth = AgePrimitiveLabel.AgeTransform.Width;
                while (width > maxWidth && newText.Length > 0)
                {
                    newText = newText.Substring(0, newText.Length - 1);
                    AgeUtils.CleanLine(newText, ref AgePrimitiveLabel.CleanLine);
                    width = AgePrimitiveLabel.Font.ComputeTextWidth(AgePrimitiveLabel.CleanLine.ToString());
                }
            }

            // If text has changed
            if (!string.IsNullOrEmpty(Input.inputString))
            {
                AgePrimitiveLabel.Text = newText;
                if (!string.IsNullOrEmpty(OnChangeMethod) && OnChangeObject != null)
                    OnChangeObject.SendMessage(OnChangeMethod, gameObject, SendMessageOptions.RequireReceiver);
            }
            // Update text
            AgePrimitiveLabel.ComputeText();
            ComputeCursor();
        }
    }

    /// <summary>
    /// The focus flag is set and broadcast before the cursor is placed and shown; the gain-focus
    /// callback comes last.
    /// </summary>
    public override void FocusGain()
    {
        base.FocusGain();
        Focused = true;
        NotifyChange();
        ComputeCursor();
        ShowCursor(true);

        if (OnGainFocusObject && !string.IsNullOrEmpty(OnGainFocusMethod))
            OnGainFocusObject.SendMessage(OnGainFocusMethod, gameObject, SendMessageOptions.RequireReceiver);
    }

    public override void FocusLoss()
    {
        base.FocusLoss();
        Focused = false;
        ShowCursor(false);
        NotifyChange();

        if (OnLoseFocusObject && !string.IsNullOrEmpty(OnLoseFocusMethod))
            OnLoseFocusObject.SendMessage(OnLoseFocusMethod, gameObject, SendMessageOptions.RequireReceiver);
    }

    /// <summary>
    /// The cursor depends on the label margin and the control height, so it is placed again after
    /// each layout pass.
    /// </summary>
    public override void OnPositionRecomputed()
    {
        base.OnPositionRecomputed();
        ComputeCursor();
    }

    /// <summary>
    /// With an empty label, x is the label's left margin and y centres one line in the control.
    /// Otherwise x is the margin plus the width of the last line, and y is the row of that line
    /// plus the centring offset. Example: Height 30, LineHeight 20, three lines gives y = 2 * 20 +
    /// 5 = 45. If there is no label, the previous position is sent again.
    /// </summary>
    protected void ComputeCursor()
    {
        if (AgePrimitiveLabel != null)
        {
            if (AgePrimitiveLabel.TextLines.Count == 0 || string.IsNullOrEmpty(AgePrimitiveLabel.Text))
            {
                cursorPosition.x = AgePrimitiveLabel.AgeTransform.PixelMarginLeft;
                cursorPosition.y = (AgeTransform.Height - AgePrimitiveLabel.Font.LineHeight - 1) * 0.5f;
            }
            else
            {
                AgeUtils.CleanLine(AgePrimitiveLabel.TextLines[AgePrimitiveLabel.TextLines.Count - 1], ref AgePrimitiveLabel.CleanLine);
                cursorPosition.x = AgePrimitiveLabel.AgeTransform.PixelMarginLeft + AgePrimitiveLabel.Font.ComputeTextWidth(AgePrimitiveLabel.CleanLine.ToString());
                cursorPosition.y = (AgePrimitiveLabel.TextLines.Count - 1) * AgePrimitiveLabel.Font.LineHeight + ((AgeTransform.Height - AgePrimitiveLabel.Font.LineHeight) * 0.5f);
            }
        }

        // At play time the message goes to the AgeTransform's child list; in the editor it goes to
        // the Unity Transform's direct children.
        if (Application.isPlaying)
        {
            var children = AgeTransform.GetChildren();
            for (int i = 0; i < children.Count; i++)
                children[i].gameObject.SendMessage("OnCursorPosition", cursorPosition, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            foreach (Transform child in transform)
                child.SendMessage("OnCursorPosition", cursorPosition, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// False keeps line breaks. Subclasses that return true strip them, and that also turns on
    /// width fitting in KeyInput.
    /// </summary>
    protected virtual bool IgnoreLineFeed()
    {
        return (false);
    }

    protected override void Awake()
    {
        base.Awake();
        privateLabel = GetComponentInChildren<AgePrimitiveLabel>();
    }

    protected void NotifyChange()
    {
        if (Application.isPlaying)
        {
            var children = AgeTransform.GetChildren();
            for (int i = 0; i < children.Count; i++)
                children[i].gameObject.SendMessage("OnUpdateInteraction", interactionState, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            foreach (Transform child in transform)
                child.SendMessage("OnUpdateInteraction", interactionState, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Handles the "OnResetInteraction" message. FocusLoss already broadcasts and fires the
    /// lose-focus callback even when the control had no focus; hover is then cleared and broadcast
    /// again, so children see both flags off.
    /// </summary>
    void OnResetInteraction()
    {
        FocusLoss();
        Hovered = false;
        NotifyChange();
    }

    void ShowCursor(bool visible)
    {
        if (Application.isPlaying)
        {
            var children = AgeTransform.GetChildren();
            for (int i = 0; i < children.Count; i++)
                children[i].gameObject.SendMessage("OnShowCursor", visible, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            foreach (Transform child in transform)
                child.SendMessage("OnShowCursor", visible, SendMessageOptions.DontRequireReceiver);
        }
    }
}
